/*
 * Loads the promo confirmation markup and returns the speech control produced by the bound view
 * model's delegate.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The promo confirmation view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "PromoConfirmationView")]
    public partial class PromoConfirmationViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public PromoConfirmationViewUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Resolved from DataContext on every access, so a swapped model is used at once. Other
        /// types give null.
        /// </summary>
        private PromoConfirmationViewModel Model => DataContext as PromoConfirmationViewModel;

        public override ISpeechControl GetSpeechControl()
        {
            // Returns null if either the model or its delegate is missing.
            return Model?.OnGetSpeechControl?.Invoke();
        }
    }
}
