using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.UI.Controls;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The swipe view: the view its controller shows, with nothing bound.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "SwipeView")]
    public partial class SwipeViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public SwipeViewUserControl()
        {
            InitializeComponent();
        }
    }
}
