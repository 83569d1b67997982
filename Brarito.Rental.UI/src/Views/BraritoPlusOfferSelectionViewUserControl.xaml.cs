using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The brarito plus offer selection view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "BraritoPlusOfferSelectionView")]
    public partial class BraritoPlusOfferSelectionViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public BraritoPlusOfferSelectionViewUserControl()
        {
            InitializeComponent();
        }
    }
}
