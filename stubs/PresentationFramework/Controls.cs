// Stand-in for the WPF types that the rental services name (WPF is not on Mono): the button type the theme's
// animation setting is kept on, and the element (with the model its controller sets, DataContext), control, user
// control (in WPF's order: a content control, a control, an element) and margin types in the view controllers'
// signatures load, and the styles, panels, text and list controls in the views' and view models' fields, so that
// their classes load (the engine API's controller lookup looks at each class); nothing is drawn.
namespace System.Windows.Controls
{
    public class Border : FrameworkElement
    {
    }

    public class CheckBox : Control
    {
    }

    public class ComboBox : Control
    {
    }

    public class DocumentViewer : Control
    {
    }

    public class Grid : FrameworkElement
    {
    }

    public class Image : FrameworkElement
    {
    }

    public class Label : Control
    {
    }

    public class ListBox : Control
    {
    }

    public class ListView : ListBox
    {
    }

    public class ProgressBar : Control
    {
    }

    public class PasswordBox : Control
    {
    }

    public class RichTextBox : Control
    {
    }

    public class ScrollViewer : Control
    {
    }

    public class StackPanel : FrameworkElement
    {
    }

    public class TextBlock : FrameworkElement
    {
    }

    public class TextBox : Control
    {
    }

    public class Button : DependencyObject
    {
    }

    public class Control : FrameworkElement
    {
    }

    public class ContentControl : Control
    {
    }

    public class UserControl : ContentControl
    {
    }
}

namespace System.Windows
{
    public class FrameworkPropertyMetadata : PropertyMetadata
    {
        public FrameworkPropertyMetadata(object defaultValue) : base(defaultValue)
        {
        }
    }

    public class FrameworkElement
    {
        public object DataContext { get; set; }
    }

    public struct CornerRadius
    {
    }

    public struct GridLength
    {
    }

    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right,
        Stretch
    }

    public class Style
    {
    }

    public struct Thickness
    {
        public Thickness(double uniformLength)
        {
        }

        public Thickness(double left, double top, double right, double bottom)
        {
        }
    }
}
