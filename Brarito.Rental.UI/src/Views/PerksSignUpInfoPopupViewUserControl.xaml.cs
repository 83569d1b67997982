using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The perks sign up info popup view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "PerksSignUpInfoPopupView")]
    public partial class PerksSignUpInfoPopupViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public PerksSignUpInfoPopupViewUserControl()
        {
            InitializeComponent();
        }

        private PerksSignUpInfoPopupViewModel Model => DataContext as PerksSignUpInfoPopupViewModel;

        public override ISpeechControl GetSpeechControl()
        {
            return Model?.ProcessGetSpeechControl?.Invoke();
        }
    }
}
