using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The join text club promo view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "JoinTextClubPromoView")]
    public partial class JoinTextClubPromoViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public JoinTextClubPromoViewUserControl()
        {
            InitializeComponent();
        }

        private SimpleModel Model => DataContext as SimpleModel;

        public override ISpeechControl GetSpeechControl()
        {
            return Model?.ProcessGetSpeechControl?.Invoke();
        }
    }
}
