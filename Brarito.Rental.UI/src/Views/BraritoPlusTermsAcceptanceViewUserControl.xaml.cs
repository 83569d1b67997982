using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The brarito plus terms acceptance view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "BraritoPlusTermsAcceptanceView")]
    public partial class BraritoPlusTermsAcceptanceViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public BraritoPlusTermsAcceptanceViewUserControl()
        {
            InitializeComponent();
        }
    }
}
