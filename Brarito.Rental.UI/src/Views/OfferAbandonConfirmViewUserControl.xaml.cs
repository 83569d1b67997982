/*
 * Loads the offer abandon markup and answers the speech request through a delegate on the bound
 * model, whose type is OfferAbandonConfirmModel.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The offer abandon confirm view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "OfferAbandonConfirmView")]
    public partial class OfferAbandonConfirmViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public OfferAbandonConfirmViewUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The cast runs on each access, so any other DataContext type, or none, gives null.
        /// </summary>
        private OfferAbandonConfirmModel Model => DataContext as OfferAbandonConfirmModel;

        public override ISpeechControl GetSpeechControl()
        {
            // Returns null whenever the model or its delegate is missing.
            return Model?.OnGetSpeechControl?.Invoke();
        }
    }
}
