/*
 * Binds the apply promo view to an ApplyPromoViewModel in its DataContext, only to hand
 * text-to-speech the speech control that model supplies.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The apply promo view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "ApplyPromoView")]
    public partial class ApplyPromoViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public ApplyPromoViewUserControl()
        {
            InitializeComponent();
        }

        private ApplyPromoViewModel Model => DataContext as ApplyPromoViewModel;

        /// <summary>
        /// Returns null when the DataContext is not an ApplyPromoViewModel or the model has no
        /// OnGetSpeechControl delegate set.
        /// </summary>
        public override ISpeechControl GetSpeechControl()
        {
            return Model?.OnGetSpeechControl?.Invoke();
        }
    }
}
