/*
 * Loads the new cart confirm markup and returns the speech control that the bound view model
 * supplies through its delegate.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The new cart confirm view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "NewCartConfirmView")]
    public partial class NewCartConfirmViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public NewCartConfirmViewUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Re-evaluated on each access; null when the DataContext is missing or is another type.
        /// </summary>
        private NewCartConfirmViewModel Model => DataContext as NewCartConfirmViewModel;

        public override ISpeechControl GetSpeechControl()
        {
            // Null if either the model or its delegate is unset.
            return Model?.ProcessGetSpeechControl?.Invoke();
        }
    }
}
