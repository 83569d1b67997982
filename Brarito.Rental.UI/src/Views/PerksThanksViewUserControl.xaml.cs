/*
 * Loads the perks thanks markup and answers the speech request through a delegate on the bound
 * view model.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The perks thanks view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "PerksThanksView")]
    public partial class PerksThanksViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public PerksThanksViewUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Cast anew on each access; any other DataContext type, or none, gives null.
        /// </summary>
        private PerksThanksViewModel Model => DataContext as PerksThanksViewModel;

        public override ISpeechControl GetSpeechControl()
        {
            // Null if the model or its delegate is missing, so callers must allow null.
            return Model?.ProcessGetSpeechControl?.Invoke();
        }
    }
}
