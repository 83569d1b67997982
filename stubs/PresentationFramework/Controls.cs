// Stand-in for the WPF types that the rental services name (WPF is not on Mono): the button type the theme's
// animation setting is kept on loads, and nothing is drawn.
namespace System.Windows.Controls
{
    public class Button : DependencyObject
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
}
