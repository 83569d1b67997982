// Stand-in for the WPF types that the rental services name (WPF is not on Mono): the button type the theme's
// animation setting is kept on, and the element, control, user control and margin types in the view controllers'
// signatures load; nothing is drawn.
namespace System.Windows.Controls
{
    public class Button : DependencyObject
    {
    }

    public class Control : FrameworkElement
    {
    }

    public class UserControl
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
