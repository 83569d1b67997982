/*
 * Loads the member perks markup and answers the speech-control request by invoking a delegate held
 * by the bound view model.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The member perks view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "MemberPerksView")]
    public partial class MemberPerksViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public MemberPerksViewUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Resolved afresh from DataContext each time rather than cached. A null or differently
        /// typed DataContext yields null.
        /// </summary>
        private MemberPerksModel Model => DataContext as MemberPerksModel;

        public override ISpeechControl GetSpeechControl()
        {
            // Gives null if either the model or its delegate is missing.
            return Model?.ProcessGetSpeechControl?.Invoke();
        }
    }
}
