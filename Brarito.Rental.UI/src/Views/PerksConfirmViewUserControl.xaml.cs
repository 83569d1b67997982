/*
 * Loads the perks confirm markup and obtains its speech control by invoking a delegate held by the
 * bound view model.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The perks confirm view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "PerksConfirmView")]
    public partial class PerksConfirmViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public PerksConfirmViewUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Not cached: each access casts the current DataContext, and a mismatch gives null.
        /// </summary>
        private PerksConfirmViewModel Model => DataContext as PerksConfirmViewModel;

        public override ISpeechControl GetSpeechControl()
        {
            // Null when the model or its delegate is absent.
            return Model?.ProcessGetSpeechControl?.Invoke();
        }
    }
}
