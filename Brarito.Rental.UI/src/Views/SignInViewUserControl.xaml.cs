/*
 * Code-behind of the sign-in view. Its only behaviour is supplying the text-to-speech control,
 * which it takes from the OnGetSpeechControl delegate of the SignInViewModel in the DataContext.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The sign in view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "SignInView")]
    public partial class SignInViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public SignInViewUserControl()
        {
            InitializeComponent();
        }

        private SignInViewModel Model => DataContext as SignInViewModel;

        public override ISpeechControl GetSpeechControl()
        {
            // Returns null when the DataContext is not a SignInViewModel or when the delegate is
            // unset.
            return Model?.OnGetSpeechControl?.Invoke();
        }
    }
}
