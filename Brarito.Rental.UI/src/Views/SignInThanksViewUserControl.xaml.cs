using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The sign in thanks view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "SignInThanksView")]
    public partial class SignInThanksViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public SignInThanksViewUserControl()
        {
            InitializeComponent();
        }
    }
}
