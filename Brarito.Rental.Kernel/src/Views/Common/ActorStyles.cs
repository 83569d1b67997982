/*
 * Extension methods give an actor one of four button looks by setting gradient, border, fill and
 * text colours, stroke weight, centred text, hit testing and render options in place. The red and
 * rubine variants also attach a named style from the common style sheet, looked up through the
 * service locator on each call. The two gray variants set properties only. Each method returns the
 * same actor it was given, so calls can be chained.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using System.Drawing;

namespace Brarito.Rental.Kernel.Views.Common
{
    public static class ActorStyles
    {
        /// <summary>
        /// Mutates the passed actor directly, using a brighter red fill, a darker red gradient
        /// target and a darker red border.
        /// </summary>
        public static IActor AddRedButtonStyle(this IActor actor)
        {
            actor.GradientAngle = new float?(90f);
            actor.BorderColor = new Color?(Color.FromArgb(134, 12, 19));
            actor.BackgroundColor = Color.FromArgb(181, 18, 27);
            actor.GradientTargetColor = new Color?(Color.FromArgb(143, 14, 21));
            actor.ForegroundColor = Color.White;
            actor.StrokeWeight = 3f;
            actor.VerticalAlignment = StringAlignment.Center;
            actor.HorizontalAlignment = StringAlignment.Center;
            actor.HitFlags = HitTestFlags.Enabled;
            actor.OptionFlags = RenderOptionFlags.PreserveAspectRatio | RenderOptionFlags.Sharpen;
            // The sheet and style are resolved on every call, so the style sheet service must be
            // registered before this runs; Style and StyleName both come from the same looked-up
            // style.
            IStyleSheetStyle styleSheetStyle = ServiceLocator.Instance.GetService<IStyleSheetService>().GetStyleSheet("style_sheet_common").GetStyle("red_button_style");
            actor.Style = styleSheetStyle;
            actor.StyleName = styleSheetStyle.Name;
            return actor;
        }

        public static IActor AddRubineButtonStyle(this IActor actor)
        {
            actor.GradientAngle = new float?(90f);
            actor.BorderColor = new Color?(Color.White);
            actor.BackgroundColor = Color.FromArgb(228, 32, 69);
            // Both gradient colours are the same, so the 90-degree gradient renders as a flat
            // rubine fill.
            actor.GradientTargetColor = new Color?(Color.FromArgb(228, 32, 69));
            actor.ForegroundColor = Color.White;
            actor.StrokeWeight = 3f;
            actor.VerticalAlignment = StringAlignment.Center;
            actor.HorizontalAlignment = StringAlignment.Center;
            actor.HitFlags = HitTestFlags.Enabled;
            actor.OptionFlags = RenderOptionFlags.PreserveAspectRatio | RenderOptionFlags.Sharpen;
            IStyleSheetStyle styleSheetStyle = ServiceLocator.Instance.GetService<IStyleSheetService>().GetStyleSheet("style_sheet_common").GetStyle("rubine_button_style");
            actor.Style = styleSheetStyle;
            actor.StyleName = styleSheetStyle.Name;
            return actor;
        }

        /// <summary>
        /// Unlike the red and rubine styles, this sets no style sheet style, so any Style already
        /// assigned to the actor is left as it was.
        /// </summary>
        public static IActor AddGrayButtonStyle(this IActor actor)
        {
            actor.GradientAngle = new float?(90f);
            actor.BorderColor = new Color?(Color.FromArgb(157, 157, 157));
            actor.BackgroundColor = Color.FromArgb(111, 111, 111);
            actor.GradientTargetColor = new Color?(Color.FromArgb(70, 70, 70));
            actor.ForegroundColor = Color.White;
            actor.StrokeWeight = 2.5f;
            actor.VerticalAlignment = StringAlignment.Center;
            actor.HorizontalAlignment = StringAlignment.Center;
            actor.HitFlags = HitTestFlags.Enabled;
            actor.OptionFlags = RenderOptionFlags.PreserveAspectRatio | RenderOptionFlags.Sharpen;
            return actor;
        }

        public static IActor AddDarkGrayButtonStyle(this IActor actor)
        {
            actor.GradientAngle = new float?(90f);
            actor.BorderColor = new Color?(Color.White);
            actor.BackgroundColor = Color.FromArgb(48, 53, 57);
            // Like the rubine style, this uses equal gradient colours for a flat fill, but with a
            // thinner 2.5 stroke.
            actor.GradientTargetColor = new Color?(Color.FromArgb(48, 53, 57));
            actor.ForegroundColor = Color.White;
            actor.StrokeWeight = 2.5f;
            actor.VerticalAlignment = StringAlignment.Center;
            actor.HorizontalAlignment = StringAlignment.Center;
            actor.HitFlags = HitTestFlags.Enabled;
            actor.OptionFlags = RenderOptionFlags.PreserveAspectRatio | RenderOptionFlags.Sharpen;
            return actor;
        }
    }
}
