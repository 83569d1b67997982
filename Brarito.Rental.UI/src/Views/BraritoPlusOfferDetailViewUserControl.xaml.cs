using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The brarito plus offer detail view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "BraritoPlusOfferDetailView")]
    public partial class BraritoPlusOfferDetailViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public BraritoPlusOfferDetailViewUserControl()
        {
            InitializeComponent();
        }
    }
}
