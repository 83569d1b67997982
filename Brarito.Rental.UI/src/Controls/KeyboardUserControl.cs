using System.Windows.Controls;

namespace Brarito.Rental.UI.Controls
{
    /// <summary>
    /// The on-screen keys of a keyboard view; KeyboardMode is the mode of the view that hosts it.
    /// </summary>
    public class KeyboardUserControl : UserControl
    {
        public KeyboardMode KeyboardMode { get; set; }
    }
}
