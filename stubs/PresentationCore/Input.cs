// Stand-in for WPF's input types (System.Windows.Input; WPF is not on Mono) that the rental controllers name in
// their fields, the visibility they set, and the event, alignment, colour and image types in the views' fields: the
// types load, and no input ever comes.
namespace System.Windows.Input
{
    public delegate void NotifyInputEventHandler(object sender, NotifyInputEventArgs e);

    public class NotifyInputEventArgs : EventArgs
    {
    }
}

namespace System.Windows
{
    public class RoutedEventArgs : EventArgs
    {
    }

    public enum TextAlignment
    {
        Left,
        Right,
        Center,
        Justify
    }

    public enum Visibility
    {
        Visible,
        Hidden,
        Collapsed
    }
}

namespace System.Windows.Media
{
    public abstract class Brush
    {
    }

    public struct Color
    {
    }

    public abstract class ImageSource
    {
    }
}
