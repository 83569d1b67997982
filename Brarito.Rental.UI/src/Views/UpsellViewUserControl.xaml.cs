using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The upsell view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "UpsellView")]
    public partial class UpsellViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public UpsellViewUserControl()
        {
            InitializeComponent();
        }
    }
}
