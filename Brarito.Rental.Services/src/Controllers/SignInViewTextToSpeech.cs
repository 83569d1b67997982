/*
 * Builds the spoken sign-in menu as a speech control with one part. GetSpeechControl names the
 * control, adds the part, then links the part back to the control. The view model is not read at
 * construction. The part's Refresh delegate fetches it, so the keypad actions and the legal text
 * reflect whatever view model the factory returns at that moment.
 */
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Rental.UI.Models;
using System;

namespace Brarito.Rental.Services.Controllers
{
    public class SignInViewTextToSpeech
    {
        /// <summary>
        /// The returned control's single part has no events or texts until its Refresh delegate
        /// runs.
        /// </summary>
        public static ISpeechControl GetSpeechControl(System.Func<SignInViewModel> getSignInViewModelFunction)
        {
            var speechControl = new SpeechControl();
            speechControl.Name = "tts_sign_in_view";

            AddSpeechPartInstructions(speechControl, getSignInViewModelFunction);

            // The back-reference is set after the part is added, so a part added to SpeechParts
            // after this line would not get it from this method.
            speechControl.SpeechParts.ForEach(x => { x.SpeechControl = speechControl; });
            return speechControl;
        }

        private static void AddSpeechPartInstructions(ISpeechControl speechControl, System.Func<SignInViewModel> getSignInViewModelFunction)
        {
            var speechPart = new SpeechPart
            {
                Name = TTSConstants.Instructions,
                Sequence = 1,
                KeySequenceDelay = 0,
                Loop = false,
                StartPause = 500,
                EndPause = 5000
            };

            // Each refresh calls Clear and then fetches the view model again. When the factory
            // returns null, nothing is added after Clear and no keys are mapped.
            speechPart.Refresh = () =>
            {
                speechPart.Clear();
                var signInViewModel = getSignInViewModelFunction();
                if (signInViewModel == null) return;

                // Each action captures this refresh's view model. Pressing CANCEL or 1 to 4 runs
                // the matching command on that instance with a null parameter, until a later
                // refresh rebuilds the mappings.
                speechPart.Events.Add(new MapKeyPressToAction { KeyCode = "CANCEL", Action = () => { signInViewModel.CancelButtonCommand.Execute(null); } });
                speechPart.Events.Add(new MapKeyPressToAction { KeyCode = "1", Action = () => { signInViewModel.PhoneAndPinButtonCommand.Execute(null); } });
                speechPart.Events.Add(new MapKeyPressToAction { KeyCode = "2", Action = () => { signInViewModel.EmailAndPasswordButtonCommand.Execute(null); } });
                speechPart.Events.Add(new MapKeyPressToAction { KeyCode = "3", Action = () => { signInViewModel.SignUpButtonCommand.Execute(null); } });
                speechPart.Events.Add(new MapKeyPressToAction { KeyCode = "4", Action = () => { signInViewModel.InfoButtonCommand.Execute(null); } });

                speechPart.Texts.Add(new TextPart { Text = "Sign in or sign up to get some points." });
                speechPart.Texts.Add(new TextPart { Text = "To sign in, using phone and pin, press 1." });
                speechPart.Texts.Add(new TextPart { Text = "To sign in, using email and password, press 2." });
                speechPart.Texts.Add(new TextPart { Text = "To sign up for brarito perks and earn free stuff including a free 1 night dvd rental, special offers, and a b-day gift, press 3." });
                speechPart.Texts.Add(new TextPart { Text = "To learn more about how brarito perks works, press 4." });
                speechPart.Texts.Add(new TextPart { Text = "To cancel, without signing in or signing up, press cancel." });
                // The legal text is read from the view model during refresh and spoken last, after
                // the menu choices.
                speechPart.Texts.Add(new TextPart { Text = signInViewModel.LegalText });
            };

            speechControl.SpeechParts.Add(speechPart);
        }

        private class TTSConstants
        {
            public const string Instructions = "Instructions";
        }
    }
}
