/*
 * Builds the spoken start-screen script as a speech control of five parts with Sequence 0 to 4:
 * welcome with volume keys, a jump part, narration speed keys, a keypad description and the main
 * menu. All parts except the jump part rebuild their key mappings and texts inside their Refresh
 * delegate. Each calls the view-model factory at that point and adds nothing when it yields null.
 * The skip keys pass values that match later Sequence numbers, and the menu part binds digit keys
 * to the view model's actions. GetSpeechControl adds the parts in sequence order and then links
 * each one back to the control.
 */
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Rental.UI.Models;
using System;

namespace Brarito.Rental.Services.Controllers
{
    public class StartViewTextToSpeech
    {
        /// <summary>
        /// The factory is only called inside the Refresh closures, not here, so a null view model
        /// at construction time has no effect.
        /// </summary>
        public static ISpeechControl GetSpeechControl(System.Func<StartViewModel> getViewModelFunction)
        {
            var speechControl = new SpeechControl();
            speechControl.Name = "tts_start_view";

            AddSpeechPartWelcome(speechControl, getViewModelFunction);
            AddSpeechPartJump(speechControl);
            AddSpeechPartNarrationSpeed(speechControl, getViewModelFunction);
            AddSpeechPartKeypadInstructions(speechControl, getViewModelFunction);
            AddSpeechPartButtons(speechControl, getViewModelFunction);

            // This runs after all five Add calls, so a part added later would get no SpeechControl
            // from this method.
            speechControl.SpeechParts.ForEach(x => { x.SpeechControl = speechControl; });
            return speechControl;
        }

        private static void AddSpeechPartWelcome(ISpeechControl speechControl, System.Func<StartViewModel> getViewModelFunction)
        {
            var speechPart = new SpeechPart
            {
                Name = TTSConstants.Welcome,
                Sequence = 0,
                KeySequenceDelay = 0,
                Loop = false,
                StartPause = 250,
                EndPause = 3000
            };

            // The view model is used only for the null check; the mappings and text added here are
            // fixed.
            speechPart.Refresh = () =>
            {
                speechPart.Clear();
                if (getViewModelFunction() == null) return;
                // TAB passes "4", the Buttons part's Sequence, and key 5 passes "2", the
                // narration-speed part's Sequence. Neither value is 1, the jump part's Sequence.
                speechPart.Events.Add(new MapKeyPress { KeyCode = "TAB", Function = "TTSSkipToSpeechPart", Value = "4" });
                // Keys 6 and 4 change volume here, while the narration-speed part maps the same
                // digits to speed, so each digit is bound differently per part.
                speechPart.Events.Add(new MapKeyPress { KeyCode = "6", Function = "TTSVolumeUp" });
                speechPart.Events.Add(new MapKeyPress { KeyCode = "4", Function = "TTSVolumeDown" });
                speechPart.Events.Add(new MapKeyPress { KeyCode = "5", Function = "TTSSkipToSpeechPart", Value = "2" });
                // Because this is a verbatim string, the line breaks and leading spaces of the
                // continuation lines are part of the spoken text.
                speechPart.Texts.Add(new TextPart { Text = @"Welcome to Brarito!
                                                        Please adjust your audio volume - Press 6 to increase the
                                                        volume, Press 4 to decrease the volume. Press 5 to continue." });
            };

            speechControl.SpeechParts.Add(speechPart);
        }

        /// <summary>
        /// This part takes no view model and sets no pauses, loop flag, events or texts; on refresh
        /// it only gets a RegularExpression.
        /// </summary>
        private static void AddSpeechPartJump(ISpeechControl speechControl)
        {
            var speechPart = new SpeechPart
            {
                Sequence = 1,
                Name = TTSConstants.Jump
            };

            speechPart.Refresh = () =>
            {
                speechPart.Clear();
                // Success and Failure hold the same value "3", which matches the Sequence of the
                // keypad-instructions part. The object is recreated after Clear on every refresh.
                speechPart.RegularExpression = new RegularExpression { Success = "3", Failure = "3" };
            };

            speechControl.SpeechParts.Add(speechPart);
        }

        private static void AddSpeechPartNarrationSpeed(ISpeechControl speechControl, System.Func<StartViewModel> getViewModelFunction)
        {
            var speechPart = new SpeechPart
            {
                Name = TTSConstants.NarrationSpeed,
                Sequence = 2,
                KeySequenceDelay = 0,
                Loop = false,
                StartPause = 0,
                EndPause = 3000,
            };

            speechPart.Refresh = () =>
            {
                speechPart.Clear();
                if (getViewModelFunction() == null) return;
                speechPart.Events.Add(new MapKeyPress { KeyCode = "TAB", Function = "TTSSkipToSpeechPart", Value = "4" });
                speechPart.Events.Add(new MapKeyPress { KeyCode = "6", Function = "TTSFaster" });
                speechPart.Events.Add(new MapKeyPress { KeyCode = "4", Function = "TTSSlower" });
                // Key 5 passes "3", the keypad-instructions Sequence, while TAB still passes "4"
                // for the Buttons part.
                speechPart.Events.Add(new MapKeyPress { KeyCode = "5", Function = "TTSSkipToSpeechPart", Value = "3" });
                // The regular string embeds CR, LF, tab characters and spaces in the spoken text,
                // and the sentence ends with two periods.
                speechPart.Texts.Add(new TextPart { Text = "You can adjust the narration speed. Press 6 to increase speed,\r\n\t                                                    \t\t\tPress 4 to decrease speed. Press 5 to continue.." });
            };

            speechControl.SpeechParts.Add(speechPart);
        }

        private static void AddSpeechPartKeypadInstructions(ISpeechControl speechControl, System.Func<StartViewModel> getViewModelFunction)
        {
            // Both pauses are zero, and TAB is the only key this part maps.
            var speechPart = new SpeechPart
            {
                Name = TTSConstants.KeypadInstructions,
                Sequence = 3,
                KeySequenceDelay = 0,
                Loop = false,
                StartPause = 0,
                EndPause = 0
            };

            speechPart.Refresh = () =>
            {
                speechPart.Clear();
                if (getViewModelFunction() == null) return;
                speechPart.Events.Add(new MapKeyPress { KeyCode = "TAB", Function = "TTSSkipToSpeechPart", Value = "4" });
                speechPart.Texts.Add(new TextPart { Text = @"To skip these instructions in the future or move forward, you can press the tab key anytime.
                                    the alpha numeric keypad consists of sixteen keys, four across and four down.
                                    the three left columns of the keypad are identical to a standard touch-tone telephone keypad and an ATM keypad. The 5 key is marked with a raised dot.
                                    to enter alphabetical entries, you can press the number key multiple times.
                                    the minus key is located on the bottom of the first column and is marked with a raised minus.
                                    The plus key is located on the bottom of the third column and is marked with a raised +.
                                    the far right side of the keypad contains a column of important keys.
                                    the tab key is at the top and is blue in color with no raised marking.
                                    the clear key is the second key down and is yellow in color and marked with a raised back arrow.
                                    the cancel key is the third key down and is red in color and marked with a raised x.
                                    the enter key is the last key in the fourth column and is green in color and marked with a raised o.
                                    The credit card reader is located above the keypad.
                                    The DVD vending slot is to the right of the credit card reader.
                                    You are all set to use the Brarito!" });
            };

            speechControl.SpeechParts.Add(speechPart);
        }

        private static void AddSpeechPartButtons(ISpeechControl speechControl, System.Func<StartViewModel> getViewModelFunction)
        {
            var speechPart = new SpeechPart
            {
                Name = TTSConstants.Buttons,
                Sequence = 4,
                KeySequenceDelay = 0,
                Loop = false,
                StartPause = 500,
                EndPause = 5000
            };

            speechPart.Refresh = () =>
            {
                speechPart.Clear();
                // The view model is captured once per refresh, so every action and both enabled
                // flags below come from this same instance.
                var viewModel = getViewModelFunction();
                if (viewModel == null) return;
                // Unlike the earlier parts, TAB here calls TTSNextAudioSnippet with no value
                // instead of TTSSkipToSpeechPart.
                speechPart.Events.Add(new MapKeyPress { KeyCode = "TAB", Function = "TTSNextAudioSnippet" });
                speechPart.Events.Add(new MapKeyPressToAction { KeyCode = "1", Action = () => { viewModel.ProcessRentMovieButtonClick(); } });
                speechPart.Texts.Add(new TextPart { Text = "To Rent Movies, Press 1." });

                // The flags are read only at refresh time. If BuyMoviesEnabled is false, key 3
                // gets no mapping and its sentence is left out. Changing the flag later has no
                // effect until Refresh runs again.
                if (viewModel.BuyMoviesEnabled)
                {
                    speechPart.Events.Add(new MapKeyPressToAction { KeyCode = "3", Action = () => { viewModel.ProcessBuyMoviesButtonClick(); } });
                    speechPart.Texts.Add(new TextPart { Text = "To Purchase Movies, Press 3." });
                }

                speechPart.Events.Add(new MapKeyPressToAction { KeyCode = "5", Action = () => { viewModel.ProcessPickupButtonClick(); } });
                speechPart.Texts.Add(new TextPart { Text = "For Pick Up, Press 5." });
                speechPart.Events.Add(new MapKeyPressToAction { KeyCode = "6", Action = () => { viewModel.ProcessReturnButtonClicked(); } });
                speechPart.Texts.Add(new TextPart { Text = "For return, Press 6." });
                speechPart.Events.Add(new MapKeyPressToAction { KeyCode = "7", Action = () => { viewModel.ProcessHelpButtonClicked(); } });
                speechPart.Texts.Add(new TextPart { Text = "For help, Press 7." });

                if (viewModel.SignInButtonEnabled)
                {
                    speechPart.Events.Add(new MapKeyPressToAction { KeyCode = "8", Action = () => { viewModel.ProcessSignInButtonClicked(); } });
                    speechPart.Texts.Add(new TextPart { Text = "To Sign In, Press 8." });
                }

                // This goes back to the welcome menu...
                speechPart.Events.Add(new MapKeyPress { KeyCode = "0", Function = "TTSSkipToSpeechPart", Value = TTSConstants.Welcome });
                // The 0 key passes the Welcome name as its value, unlike the numeric skip values
                // used in the other parts.
                speechPart.Texts.Add(new TextPart { Text = "To start over, Press 0." });
            };

            speechControl.SpeechParts.Add(speechPart);
        }

        /// <summary>
        /// These names are assigned to each part's Name. Welcome is also used as the value of the
        /// 0-key skip.
        /// </summary>
        private class TTSConstants
        {
            public const string Welcome = "Welcome";
            public const string Jump = "Jump";
            public const string NarrationSpeed = "NarrationSpeed";
            public const string KeypadInstructions = "KeypadInstructions";
            public const string Buttons = "Buttons";
        }
    }
}
