using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The perks sign up already member view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "PerksSignUpAlreadyMemberView")]
    public partial class PerksSignUpAlreadyMemberViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public PerksSignUpAlreadyMemberViewUserControl()
        {
            InitializeComponent();
        }

        private SimpleModel Model => DataContext as SimpleModel;

        public override ISpeechControl GetSpeechControl()
        {
            return Model?.ProcessGetSpeechControl?.Invoke();
        }
    }
}
