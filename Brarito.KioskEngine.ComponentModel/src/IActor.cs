/*
 * Contract for drawn scene elements. It covers position and size, text or HTML with font and
 * style, an image with a frame number, colours, gradient, border, opacity, text placement, tab
 * order and hit testing. It also has a Hit event and methods to raise or clear a hit, mark the
 * actor dirty, centre it and measure its text. It mixes System.Drawing types with an optional WPF
 * element, so one interface serves both kinds of actor.
 */
using System;
using System.Drawing;

namespace Brarito.KioskEngine.ComponentModel
{
    /// <summary>
    /// A drawn element of a scene: a box with colours, text, an image and a hit area.
    /// </summary>
    public interface IActor : IDisposable
    {
        event EventHandler Hit;

        string Name { get; set; }
        object Tag { get; set; }

        /// <summary>
        /// The WPF view the actor shows, for actors of WPF views; null otherwise.
        /// </summary>
        System.Windows.FrameworkElement WPFFrameworkElement { get; }
        int X { get; set; }
        int Y { get; set; }
        int Width { get; set; }
        int Height { get; set; }
        string RelativeToActorName { get; set; }
        string Text { get; set; }
        string Html { get; set; }
        Font Font { get; set; }
        IStyleSheetStyle Style { get; set; }
        string StyleName { get; set; }
        Image Image { get; set; }
        int FrameNumber { get; set; }
        Color BackgroundColor { get; set; }
        Color ForegroundColor { get; set; }
        /// <summary>
        /// The border and gradient colours, gradient angle, corner size and rectangles are nullable
        /// and can be left unset, unlike the plain colours.
        /// </summary>
        Color? BorderColor { get; set; }
        Color? GradientTargetColor { get; set; }
        float? GradientAngle { get; set; }
        float Opacity { get; set; }
        float StrokeWeight { get; set; }
        Size? CornerSize { get; set; }
        bool Visible { get; set; }
        bool Enabled { get; set; }
        int TabOrder { get; set; }
        float[] TabStops { get; set; }
        Rectangle? TextRegion { get; set; }
        Point? TextTranslationPoint { get; set; }
        float TextRotationAngle { get; set; }
        StringAlignment HorizontalAlignment { get; set; }
        StringAlignment VerticalAlignment { get; set; }
        Rectangle? HotSpot { get; set; }
        /// <summary>
        /// Combines HitTestFlags bits, such as Enabled | Rect.
        /// </summary>
        HitTestFlags HitFlags { get; set; }
        RenderOptionFlags OptionFlags { get; set; }
        string ErrorText { get; set; }

        void RaiseHit();
        void ClearHit();
        void MarkDirty();
        void CenterHorizontally();
        void CenterVertically();
        MeasureTextResult MeasureText();
    }
}
