using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The new cart confirm ada action update view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "NewCartConfirmADAActionUpdateView")]
    public partial class NewCartConfirmADAActionUpdateViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public NewCartConfirmADAActionUpdateViewUserControl()
        {
            InitializeComponent();
        }

        private NewCartConfirmADAActionUpdateViewModel Model => DataContext as NewCartConfirmADAActionUpdateViewModel;

        public override ISpeechControl GetSpeechControl()
        {
            return Model?.ProcessGetSpeechControl?.Invoke();
        }
    }
}
