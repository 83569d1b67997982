/*
 * Builds the spoken, keypad-driven guide for the zip code entry screen as one speech control with
 * four named parts. GetSpeechControl adds the parts in a fixed order and then links each part back
 * to the control. Each part rebuilds its keys and spoken text from a fresh view model through its
 * Refresh callback. A zero-length routing part chooses between the full-instruction part and the
 * entered-digits part by whether the display text is empty. Each key press both drives the view
 * model's keypad and names the part to skip to through TTSSkipToSpeechPart, so the parts form a
 * small state machine keyed by the TTSConstants names.
 */
using System;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.Services.Controllers
{
    /// <summary>
    /// Stateless factory class: every member is static, and the only state a built control carries
    /// is the view-model accessor captured in each part's Refresh closure.
    /// </summary>
    public class ZipCodeViewTextToSpeech
    {
        #region Public Methods

        /// <summary>
        /// The accessor is called on every refresh rather than once here, so the parts always read
        /// the view model current at refresh time; a null result leaves that part with whatever
        /// Clear leaves behind and adds nothing. The returned control holds four parts with
        /// Sequence 0 to 3, matching the order they are added below.
        /// </summary>
        public static ISpeechControl GetSpeechControl(Func<ZipCodeViewModel> getZipCodeViewModelFunction)
        {
            ISpeechControl speechControl = new SpeechControl();
            // The control name is a fixed string, so two controls built by this method share the
            // same name.
            speechControl.Name = "tts_zip_code_view";

            // Call order matters only for list position: it makes SpeechParts hold
            // CheckForZipCode, HasNoDigitWithInstructions, HasDigitWithInstructions and
            // HasDigitWithoutInstructions in the same order as their Sequence values.
            AddSpeechPartCheckForZipCode(speechControl, getZipCodeViewModelFunction);
            AddSpeechPartHasNoDigitWithInstructions(speechControl, getZipCodeViewModelFunction);
            AddSpeechPartHasDigitWithInstructions(speechControl, getZipCodeViewModelFunction);
            AddSpeechPartHasDigitWithoutInstructions(speechControl, getZipCodeViewModelFunction);

            // The back-reference is set after all four parts are added, so any part added after
            // this line would be left without its owning control.
            speechControl.SpeechParts.ForEach(x => { x.SpeechControl = speechControl; });

            return speechControl;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Routing part with Sequence 0, no pauses, no keys and no text; its only output is the
        /// RegularExpression whose targets name the next part to play.
        /// </summary>
        private static void AddSpeechPartCheckForZipCode(ISpeechControl speechControl,
            Func<ZipCodeViewModel> getZipCodeViewModelFunction)
        {
            ISpeechPart speechPart = new SpeechPart
            {
                Name = TTSConstants.CheckForZipCode,
                Sequence = 0,
                KeySequenceDelay = 0,
                Loop = false,
                StartPause = 0,
                EndPause = 0
            };

            // The closure captures speechPart itself, so Refresh mutates this same instance each
            // time it runs.
            speechPart.Refresh = () =>
            {
                // Clearing first makes each refresh rebuild the part from the current view-model
                // state instead of adding to an earlier build.
                speechPart.Clear();

                ZipCodeViewModel zipCodeViewModel = getZipCodeViewModelFunction();

                // When the accessor returns null, no RegularExpression is set on this refresh and
                // the part has no routing target of its own.
                if (zipCodeViewModel != null)
                {
                    // Empty display text leads to the full first-time instructions, any entered
                    // text to the part that reads it back. For example, DisplayText "902" has
                    // length 3, so the next part is HasDigitWithInstructions, while "" gives
                    // HasNoDigitWithInstructions.
                    string nextSpeechPartName = zipCodeViewModel.DisplayText.Length > 0
                        ? TTSConstants.HasDigitWithInstructions
                        : TTSConstants.HasNoDigitWithInstructions;

                    // Success and Failure are set to the same name, so whatever the match outcome,
                    // the routing is decided entirely by the DisplayText check above.
                    speechPart.RegularExpression = new RegularExpression
                    {
                        Success = nextSpeechPartName,
                        Failure = nextSpeechPartName
                    };
                }
            };

            speechControl.SpeechParts.Add(speechPart);
        }

        /// <summary>
        /// Part played when no digits have been entered yet: it maps only the ten digit keys,
        /// speaks four instruction sentences and uses the longest end pause of the sequence, 5000.
        /// </summary>
        private static void AddSpeechPartHasNoDigitWithInstructions(ISpeechControl speechControl,
            Func<ZipCodeViewModel> getZipCodeViewModelFunction)
        {
            ISpeechPart speechPart = new SpeechPart
            {
                Name = TTSConstants.HasNoDigitWithInstructions,
                Sequence = 1,
                KeySequenceDelay = 0,
                Loop = false,
                StartPause = 500,
                EndPause = 5000
            };

            // Digit actions capture the zipCodeViewModel fetched during this refresh, so a key
            // press acts on that instance until the next Refresh replaces the events.
            speechPart.Refresh = () =>
            {
                speechPart.Clear();

                ZipCodeViewModel zipCodeViewModel = getZipCodeViewModelFunction();

                if (zipCodeViewModel != null)
                {
                    // Each digit key does two things: the Action types the digit through the
                    // keypad model, and Function with Value asks the engine to jump to
                    // HasDigitWithoutInstructions. The first digit therefore moves speech from the
                    // instructions to the quiet part. Text is the spoken name of the key.
                    speechPart.Events.Add(new MapKeyPressToAction
                    {
                        KeyCode = "1",
                        Action = () => { zipCodeViewModel.KeypadModel.ProcessOnNumberButtonClicked("1"); },
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.HasDigitWithoutInstructions,
                        Text = "One"
                    });

                    speechPart.Events.Add(new MapKeyPressToAction
                    {
                        KeyCode = "2",
                        Action = () => { zipCodeViewModel.KeypadModel.ProcessOnNumberButtonClicked("2"); },
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.HasDigitWithoutInstructions,
                        Text = "Two"
                    });

                    speechPart.Events.Add(new MapKeyPressToAction
                    {
                        KeyCode = "3",
                        Action = () => { zipCodeViewModel.KeypadModel.ProcessOnNumberButtonClicked("3"); },
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.HasDigitWithoutInstructions,
                        Text = "Three"
                    });

                    speechPart.Events.Add(new MapKeyPressToAction
                    {
                        KeyCode = "4",
                        Action = () => { zipCodeViewModel.KeypadModel.ProcessOnNumberButtonClicked("4"); },
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.HasDigitWithoutInstructions,
                        Text = "Four"
                    });

                    speechPart.Events.Add(new MapKeyPressToAction
                    {
                        KeyCode = "5",
                        Action = () => { zipCodeViewModel.KeypadModel.ProcessOnNumberButtonClicked("5"); },
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.HasDigitWithoutInstructions,
                        Text = "Five"
                    });

                    speechPart.Events.Add(new MapKeyPressToAction
                    {
                        KeyCode = "6",
                        Action = () => { zipCodeViewModel.KeypadModel.ProcessOnNumberButtonClicked("6"); },
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.HasDigitWithoutInstructions,
                        Text = "Six"
                    });

                    speechPart.Events.Add(new MapKeyPressToAction
                    {
                        KeyCode = "7",
                        Action = () => { zipCodeViewModel.KeypadModel.ProcessOnNumberButtonClicked("7"); },
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.HasDigitWithoutInstructions,
                        Text = "Seven"
                    });

                    speechPart.Events.Add(new MapKeyPressToAction
                    {
                        KeyCode = "8",
                        Action = () => { zipCodeViewModel.KeypadModel.ProcessOnNumberButtonClicked("8"); },
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.HasDigitWithoutInstructions,
                        Text = "Eight"
                    });

                    speechPart.Events.Add(new MapKeyPressToAction
                    {
                        KeyCode = "9",
                        Action = () => { zipCodeViewModel.KeypadModel.ProcessOnNumberButtonClicked("9"); },
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.HasDigitWithoutInstructions,
                        Text = "Nine"
                    });

                    speechPart.Events.Add(new MapKeyPressToAction
                    {
                        KeyCode = "0",
                        Action = () => { zipCodeViewModel.KeypadModel.ProcessOnNumberButtonClicked("0"); },
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.HasDigitWithoutInstructions,
                        Text = "Zero"
                    });

                    // The four TextPart entries are spoken in the order added, so reordering these
                    // calls changes the order of the spoken instructions.
                    speechPart.Texts.Add(new TextPart
                    {
                        Text = "Please enter your zip code with the help of the keypad."
                    });

                    speechPart.Texts.Add(new TextPart
                    {
                        Text = "The zip code associated with your credit card is needed for verification purposes only."
                    });

                    speechPart.Texts.Add(new TextPart
                    {
                        Text = "The keypad is located below the screen."
                    });

                    speechPart.Texts.Add(new TextPart
                    {
                        Text = "The numbers are arranged in a standard telephone keypad pattern."
                    });
                }
            };

            speechControl.SpeechParts.Add(speechPart);
        }

        /// <summary>
        /// Part that reads back what has been entered and explains Enter, Clear and Minus. It is
        /// reached from the routing part when text exists and from the quiet part when Enter is
        /// pressed. It maps the same thirteen keys as the quiet part.
        /// </summary>
        private static void AddSpeechPartHasDigitWithInstructions(ISpeechControl speechControl,
            Func<ZipCodeViewModel> getZipCodeViewModelFunction)
        {
            ISpeechPart speechPart = new SpeechPart
            {
                Name = TTSConstants.HasDigitWithInstructions,
                Sequence = 2,
                KeySequenceDelay = 0,
                Loop = false,
                StartPause = 500,
                EndPause = 1000
            };

            speechPart.Refresh = () =>
            {
                speechPart.Clear();

                ZipCodeViewModel zipCodeViewModel = getZipCodeViewModelFunction();

                if (zipCodeViewModel != null)
                {
                    // Every key here, Enter included, skips to HasDigitWithoutInstructions, so
                    // after one key press the long read-back is not repeated until Enter is
                    // pressed in the quiet part.
                    speechPart.Events.Add(new MapKeyPressToAction
                    {
                        KeyCode = "ENTER",
                        Action = () =>
                        {
                            // Only the view-model call is guarded by IsNextButtonEnabled; the skip
                            // target is set regardless, so with Next disabled Enter submits
                            // nothing but still moves speech on.
                            if (zipCodeViewModel.IsNextButtonEnabled)
                            {
                                // The current DisplayText is passed in, read at the moment the key
                                // is pressed rather than at refresh time.
                                zipCodeViewModel.ProcessOnNextButtonClicked(zipCodeViewModel.DisplayText);
                            }
                        },
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.HasDigitWithoutInstructions,
                        Text = "ENTER"
                    });

                    // The MINUS key acts as backspace through the keypad model's back button,
                    // matching the spoken instruction added further down.
                    speechPart.Events.Add(new MapKeyPressToAction
                    {
                        KeyCode = "MINUS",
                        Action = () => { zipCodeViewModel.KeypadModel.ProcessOnBackButtonClicked(); },
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.HasDigitWithoutInstructions,
                        Text = "BACK"
                    });

                    // The CLEAR key empties the whole field through the keypad model; speech still
                    // skips to the quiet part, not back to the no-digit instructions.
                    speechPart.Events.Add(new MapKeyPressToAction
                    {
                        KeyCode = "CLEAR",
                        Action = () => { zipCodeViewModel.KeypadModel.ProcessOnClearAllButtonClicked(); },
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.HasDigitWithoutInstructions,
                        Text = "CLEAR ALL"
                    });

                    // The digit mappings repeat those of HasNoDigitWithInstructions, so in this
                    // part digits keep typing while skipping to the quiet part.
                    speechPart.Events.Add(new MapKeyPressToAction
                    {
                        KeyCode = "1",
                        Action = () => { zipCodeViewModel.KeypadModel.ProcessOnNumberButtonClicked("1"); },
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.HasDigitWithoutInstructions,
                        Text = "One"
                    });

                    speechPart.Events.Add(new MapKeyPressToAction
                    {
                        KeyCode = "2",
                        Action = () => { zipCodeViewModel.KeypadModel.ProcessOnNumberButtonClicked("2"); },
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.HasDigitWithoutInstructions,
                        Text = "Two"
                    });

                    speechPart.Events.Add(new MapKeyPressToAction
                    {
                        KeyCode = "3",
                        Action = () => { zipCodeViewModel.KeypadModel.ProcessOnNumberButtonClicked("3"); },
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.HasDigitWithoutInstructions,
                        Text = "Three"
                    });

                    speechPart.Events.Add(new MapKeyPressToAction
                    {
                        KeyCode = "4",
                        Action = () => { zipCodeViewModel.KeypadModel.ProcessOnNumberButtonClicked("4"); },
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.HasDigitWithoutInstructions,
                        Text = "Four"
                    });

                    speechPart.Events.Add(new MapKeyPressToAction
                    {
                        KeyCode = "5",
                        Action = () => { zipCodeViewModel.KeypadModel.ProcessOnNumberButtonClicked("5"); },
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.HasDigitWithoutInstructions,
                        Text = "Five"
                    });

                    speechPart.Events.Add(new MapKeyPressToAction
                    {
                        KeyCode = "6",
                        Action = () => { zipCodeViewModel.KeypadModel.ProcessOnNumberButtonClicked("6"); },
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.HasDigitWithoutInstructions,
                        Text = "Six"
                    });

                    speechPart.Events.Add(new MapKeyPressToAction
                    {
                        KeyCode = "7",
                        Action = () => { zipCodeViewModel.KeypadModel.ProcessOnNumberButtonClicked("7"); },
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.HasDigitWithoutInstructions,
                        Text = "Seven"
                    });

                    speechPart.Events.Add(new MapKeyPressToAction
                    {
                        KeyCode = "8",
                        Action = () => { zipCodeViewModel.KeypadModel.ProcessOnNumberButtonClicked("8"); },
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.HasDigitWithoutInstructions,
                        Text = "Eight"
                    });

                    speechPart.Events.Add(new MapKeyPressToAction
                    {
                        KeyCode = "9",
                        Action = () => { zipCodeViewModel.KeypadModel.ProcessOnNumberButtonClicked("9"); },
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.HasDigitWithoutInstructions,
                        Text = "Nine"
                    });

                    speechPart.Events.Add(new MapKeyPressToAction
                    {
                        KeyCode = "0",
                        Action = () => { zipCodeViewModel.KeypadModel.ProcessOnNumberButtonClicked("0"); },
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.HasDigitWithoutInstructions,
                        Text = "Zero"
                    });

                    // The read-back uses TTSDisplayText, not DisplayText, for the spoken form,
                    // while the length test uses DisplayText; with an empty field this sentence is
                    // left out and only the key instructions are spoken.
                    if (zipCodeViewModel.DisplayText.Length > 0)
                    {
                        speechPart.Texts.Add(new TextPart
                        {
                            Text = $"You have entered {zipCodeViewModel.TTSDisplayText} as your zip code."
                        });
                    }

                    // The Enter prompt is spoken only when the view model reports Next as enabled
                    // at refresh time, in step with the guard on the ENTER action above.
                    if (zipCodeViewModel.IsNextButtonEnabled)
                    {
                        speechPart.Texts.Add(new TextPart
                        {
                            Text = "If this is correct, press the enter key."
                        });
                    }

                    // These two sentences are added unconditionally, so the part always ends with
                    // the Clear and Minus instructions even when nothing has been entered.
                    speechPart.Texts.Add(new TextPart
                    {
                        Text = "Pressing clear clears all the digits from the zip code field."
                    });

                    speechPart.Texts.Add(new TextPart
                    {
                        Text = "To remove a single digit, press the minus key, which acts as the backspace key."
                    });
                }
            };

            speechControl.SpeechParts.Add(speechPart);
        }

        /// <summary>
        /// Quiet part with no TextPart entries: it only listens for keys, waiting with a start
        /// pause of 1000 and an end pause of 5000, and is the target of most skips in this control.
        /// </summary>
        private static void AddSpeechPartHasDigitWithoutInstructions(ISpeechControl speechControl,
            Func<ZipCodeViewModel> getZipCodeViewModelFunction)
        {
            ISpeechPart speechPart = new SpeechPart
            {
                Name = TTSConstants.HasDigitWithoutInstructions,
                Sequence = 3,
                KeySequenceDelay = 0,
                Loop = false,
                StartPause = 1000,
                EndPause = 5000
            };

            speechPart.Refresh = () =>
            {
                speechPart.Clear();

                ZipCodeViewModel zipCodeViewModel = getZipCodeViewModelFunction();

                if (zipCodeViewModel != null)
                {
                    // ENTER is the only key here that leads elsewhere: it skips to
                    // HasDigitWithInstructions so the entered value and instructions are read
                    // back; the submit call is guarded by IsNextButtonEnabled as in the previous
                    // part.
                    speechPart.Events.Add(new MapKeyPressToAction
                    {
                        KeyCode = "ENTER",
                        Action = () =>
                        {
                            if (zipCodeViewModel.IsNextButtonEnabled)
                            {
                                zipCodeViewModel.ProcessOnNextButtonClicked(zipCodeViewModel.DisplayText);
                            }
                        },
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.HasDigitWithInstructions,
                        Text = "ENTER"
                    });

                    // MINUS, CLEAR and every digit skip back to this same part, so the user can
                    // keep editing without hearing instructions until pressing Enter.
                    speechPart.Events.Add(new MapKeyPressToAction
                    {
                        KeyCode = "MINUS",
                        Action = () => { zipCodeViewModel.KeypadModel.ProcessOnBackButtonClicked(); },
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.HasDigitWithoutInstructions,
                        Text = "BACK"
                    });

                    speechPart.Events.Add(new MapKeyPressToAction
                    {
                        KeyCode = "CLEAR",
                        Action = () => { zipCodeViewModel.KeypadModel.ProcessOnClearAllButtonClicked(); },
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.HasDigitWithoutInstructions,
                        Text = "CLEAR ALL"
                    });

                    // A digit press here types through the keypad model and stays on this part;
                    // the new value is only spoken once Enter leads to HasDigitWithInstructions.
                    speechPart.Events.Add(new MapKeyPressToAction
                    {
                        KeyCode = "1",
                        Action = () => { zipCodeViewModel.KeypadModel.ProcessOnNumberButtonClicked("1"); },
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.HasDigitWithoutInstructions,
                        Text = "One"
                    });

                    speechPart.Events.Add(new MapKeyPressToAction
                    {
                        KeyCode = "2",
                        Action = () => { zipCodeViewModel.KeypadModel.ProcessOnNumberButtonClicked("2"); },
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.HasDigitWithoutInstructions,
                        Text = "Two"
                    });

                    speechPart.Events.Add(new MapKeyPressToAction
                    {
                        KeyCode = "3",
                        Action = () => { zipCodeViewModel.KeypadModel.ProcessOnNumberButtonClicked("3"); },
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.HasDigitWithoutInstructions,
                        Text = "Three"
                    });

                    speechPart.Events.Add(new MapKeyPressToAction
                    {
                        KeyCode = "4",
                        Action = () => { zipCodeViewModel.KeypadModel.ProcessOnNumberButtonClicked("4"); },
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.HasDigitWithoutInstructions,
                        Text = "Four"
                    });

                    speechPart.Events.Add(new MapKeyPressToAction
                    {
                        KeyCode = "5",
                        Action = () => { zipCodeViewModel.KeypadModel.ProcessOnNumberButtonClicked("5"); },
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.HasDigitWithoutInstructions,
                        Text = "Five"
                    });

                    speechPart.Events.Add(new MapKeyPressToAction
                    {
                        KeyCode = "6",
                        Action = () => { zipCodeViewModel.KeypadModel.ProcessOnNumberButtonClicked("6"); },
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.HasDigitWithoutInstructions,
                        Text = "Six"
                    });

                    speechPart.Events.Add(new MapKeyPressToAction
                    {
                        KeyCode = "7",
                        Action = () => { zipCodeViewModel.KeypadModel.ProcessOnNumberButtonClicked("7"); },
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.HasDigitWithoutInstructions,
                        Text = "Seven"
                    });

                    speechPart.Events.Add(new MapKeyPressToAction
                    {
                        KeyCode = "8",
                        Action = () => { zipCodeViewModel.KeypadModel.ProcessOnNumberButtonClicked("8"); },
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.HasDigitWithoutInstructions,
                        Text = "Eight"
                    });

                    speechPart.Events.Add(new MapKeyPressToAction
                    {
                        KeyCode = "9",
                        Action = () => { zipCodeViewModel.KeypadModel.ProcessOnNumberButtonClicked("9"); },
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.HasDigitWithoutInstructions,
                        Text = "Nine"
                    });

                    speechPart.Events.Add(new MapKeyPressToAction
                    {
                        KeyCode = "0",
                        Action = () => { zipCodeViewModel.KeypadModel.ProcessOnNumberButtonClicked("0"); },
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.HasDigitWithoutInstructions,
                        Text = "Zero"
                    });
                }
            };

            // Added last, making it the fourth entry, matching Sequence 3.
            speechControl.SpeechParts.Add(speechPart);
        }

        #endregion

        #region Our Private Classes

        /// <summary>
        /// The same strings serve as part Name values, skip targets in MapKeyPressToAction.Value
        /// and RegularExpression targets, so each must match exactly between where a part is named
        /// and where it is referenced.
        /// </summary>
        private class TTSConstants
        {
            /// <summary>
            /// Name of the routing part, Sequence 0; unlike the other three, no key press in this
            /// file skips back to it.
            /// </summary>
            public const string CheckForZipCode = "CheckForZipCode";
            public const string HasNoDigitWithInstructions = "HasNoDigitWithInstructions";
            public const string HasDigitWithInstructions = "HasDigitWithInstructions";
            public const string HasDigitWithoutInstructions = "HasDigitWithoutInstructions";
        }

        #endregion
    }
}
