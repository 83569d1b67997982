using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.UI.Controls;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The view the kiosk shows while the application loads, with nothing bound.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "ApplicationLoadView")]
    public partial class ApplicationLoadViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public ApplicationLoadViewUserControl()
        {
            InitializeComponent();
        }
    }
}
