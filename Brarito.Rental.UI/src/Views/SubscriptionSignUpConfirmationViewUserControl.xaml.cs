using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The subscription sign up confirmation view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "SubscriptionSignUpConfirmationView")]
    public partial class SubscriptionSignUpConfirmationViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public SubscriptionSignUpConfirmationViewUserControl()
        {
            InitializeComponent();
        }
    }
}
