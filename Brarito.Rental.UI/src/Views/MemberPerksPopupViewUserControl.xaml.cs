/*
 * Loads the popup's markup and, when asked, returns whatever speech control the bound view model
 * supplies through its delegate.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The member perks popup view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "MemberPerksPopupView")]
    public partial class MemberPerksPopupViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public MemberPerksPopupViewUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The cast runs on each call, so the model bound at that moment answers. Any other
        /// DataContext type gives null.
        /// </summary>
        private MemberPerksPopupViewModel Model => DataContext as MemberPerksPopupViewModel;

        public override ISpeechControl GetSpeechControl()
        {
            // Returns null when no matching model is bound or the model left its delegate unset,
            // so callers must accept null.
            return Model?.ProcessGetSpeechControl?.Invoke();
        }
    }
}
