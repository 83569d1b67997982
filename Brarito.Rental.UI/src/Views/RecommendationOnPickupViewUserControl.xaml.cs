using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The recommendation on pickup view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "RecommendationOnPickupView")]
    public partial class RecommendationOnPickupViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public RecommendationOnPickupViewUserControl()
        {
            InitializeComponent();
        }
    }
}
