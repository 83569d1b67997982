/*
 * Loads the present offers markup and gets its speech control from a delegate held by the bound
 * view model.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The present offers view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "PresentOffersView")]
    public partial class PresentOffersViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public PresentOffersViewUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each access casts the current DataContext, and a mismatch gives null.
        /// </summary>
        private PresentOffersViewModel Model => DataContext as PresentOffersViewModel;

        public override ISpeechControl GetSpeechControl()
        {
            // Null when the model or its delegate is absent.
            return Model?.OnGetSpeechControl?.Invoke();
        }
    }
}
