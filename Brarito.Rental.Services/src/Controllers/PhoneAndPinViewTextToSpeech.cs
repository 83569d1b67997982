/*
 * Builds the text-to-speech control for the phone-and-PIN entry screen. It holds a set of named,
 * sequenced speech parts. Each part's Refresh delegate calls Clear on the part, fetches the
 * current view model through the supplied function, and adds key mappings and spoken text from
 * that view model's state. Key mappings whose Function is "TTSSkipToSpeechPart" name another part
 * in Value, which links the parts into a navigation graph. The Terms and JoinTextClub parts are
 * added only when their options are visible at build time. Once all parts are added, each one gets
 * a reference back to its control.
 */
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using System.Windows;

namespace Brarito.Rental.Services.Controllers
{
    public class PhoneAndPinViewTextToSpeech
    {
        /// <summary>
        /// Speech part names. Each constant serves as a part's Name and as the Value of skip
        /// mappings that target that part. A Value of Terms or JoinTextClub points to a part that
        /// exists only when GetSpeechControl added it.
        /// </summary>
        private class TTSConstants
        {
            public const string CheckForPhoneAndPin = "CheckForPhoneAndPin";
            public const string HasNoDigitWithInstructions = "HasNoDigitWithInstructions";
            public const string HasDigitWithInstructions = "HasDigitWithInstructions";
            public const string HasDigitWithoutInstructions = "HasDigitWithoutInstructions";
            public const string Terms = "Terms";
            public const string JoinTextClub = "JoinTextClub";
        }

        /// <summary>
        /// Precondition: the function must return a non-null view model when this method runs,
        /// because its visibility properties are read directly at the Terms and text-club checks
        /// below. Each Refresh delegate calls the same function again later, so the parts always
        /// read the view model current at refresh time rather than the one seen here.
        /// </summary>
        public static ISpeechControl GetSpeechControl(System.Func<PhoneAndPinViewModel> getPhoneAndPinViewModelFunction)
        {
            ISpeechControl speechControl = new SpeechControl();
            speechControl.Name = "tts_phone_and_pin_view";
            // These four parts are always added, with Sequence 0 to 3 in this order. The first
            // part only routes to either the "no digits" or the "has digits" instruction part.
            AddSpeechPartCheckForPhoneAndPin(speechControl, getPhoneAndPinViewModelFunction);
            AddSpeechPartHasNoDigitWithInstructions(speechControl, getPhoneAndPinViewModelFunction);
            AddSpeechPartHasDigitWithInstructions(speechControl, getPhoneAndPinViewModelFunction);
            AddSpeechPartHasDigitWithoutInstructions(speechControl, getPhoneAndPinViewModelFunction);
            // Visibility is sampled once, here. Whether the Terms and JoinTextClub parts exist is
            // fixed for the life of this control, even though the TAB and ENTER mappings re-check
            // visibility on every refresh.
            PhoneAndPinViewModel phoneAndPinViewModel = getPhoneAndPinViewModelFunction();
            if (phoneAndPinViewModel.TermsBarVisibility == Visibility.Visible)
            {
                AddSpeechPartTerms(speechControl, getPhoneAndPinViewModelFunction);
            }
            if (phoneAndPinViewModel.TextClubOptionVisibility == Visibility.Visible)
            {
                AddSpeechPartJoinTextClub(speechControl, getPhoneAndPinViewModelFunction);
            }
            // Runs after all conditional adds, so every part in the list, including Terms and
            // JoinTextClub when present, gets its SpeechControl back-reference.
            speechControl.SpeechParts.ForEach(x => x.SpeechControl = speechControl);
            return speechControl;
        }

        /// <summary>
        /// Entry part, Sequence 0. It has zero pauses and no text or key mappings of its own. It
        /// only sets a RegularExpression whose Success and Failure are the same part name, so
        /// either outcome leads to the same next part.
        /// </summary>
        private static void AddSpeechPartCheckForPhoneAndPin(ISpeechControl speechControl, System.Func<PhoneAndPinViewModel> getPhoneAndPinViewModelFunction)
        {
            ISpeechPart speechPart = new SpeechPart
            {
                Name = TTSConstants.CheckForPhoneAndPin,
                Sequence = 0,
                KeySequenceDelay = 0,
                Loop = false,
                StartPause = 0,
                EndPause = 0
            };

            // The lambda captures both the part and the view-model function. Each refresh
            // therefore rebuilds this part from the view model's state at that moment.
            speechPart.Refresh = () =>
            {
                // Clear comes first so each refresh rebuilds from the part's cleared state rather
                // than adding to the previous refresh's entries.
                speechPart.Clear();
                PhoneAndPinViewModel phoneAndPinViewModel = getPhoneAndPinViewModelFunction();
                // A null view model leaves the part cleared, with no new RegularExpression set in
                // this refresh.
                if (phoneAndPinViewModel != null)
                {
                    // Both a phone and a real PIN are needed. The phone must be non-empty, and the
                    // PIN must be non-empty and differ from the default PIN placeholder resource.
                    // For example, phone "123" with PIN "45" gives HasDigitWithInstructions, while
                    // an empty phone gives HasNoDigitWithInstructions whatever the PIN. The PIN
                    // confirmation field is not considered here.
                    var isPhonePinOrConfirmed = (phoneAndPinViewModel.PhoneDisplayText.Length > 0 && phoneAndPinViewModel.PinDisplayText != Resources.phone_and_pin_default_pin_display && phoneAndPinViewModel.PinDisplayText.Length > 0) ? TTSConstants.HasDigitWithInstructions : TTSConstants.HasNoDigitWithInstructions;
                    speechPart.RegularExpression = new RegularExpression
                    {
                        Success = isPhonePinOrConfirmed,
                        Failure = isPhonePinOrConfirmed
                    };
                }
            };

            speechControl.SpeechParts.Add(speechPart);
        }

        /// <summary>
        /// Instruction part for when nothing usable has been entered yet, Sequence 1, with
        /// StartPause 500 and EndPause 5000. It maps PLUS, CANCEL and the ten digits, but not
        /// MINUS, CLEAR or ENTER.
        /// </summary>
        private static void AddSpeechPartHasNoDigitWithInstructions(ISpeechControl speechControl, System.Func<PhoneAndPinViewModel> getPhoneAndPinViewModelFunction)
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
            speechPart.Refresh = () =>
            {
                speechPart.Clear();
                PhoneAndPinViewModel phoneAndPinViewModel = getPhoneAndPinViewModelFunction();
                if (phoneAndPinViewModel != null)
                {
                    // PLUS is added first. It moves focus between fields without skipping to
                    // another part.
                    AddPlusKeyAction(speechPart, phoneAndPinViewModel);
                    // CANCEL has no Function or Value, so it only runs ProcessOnStartButtonClicked
                    // and leaves speech navigation to whatever that call does.
                    speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "CANCEL", Action = () => phoneAndPinViewModel.ProcessOnStartButtonClicked(), Text = "CANCEL" });
                    // Each digit key does two things. It types the digit through the keypad model,
                    // and it skips to HasDigitWithoutInstructions, the quiet part that has no
                    // spoken text.
                    speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "1", Action = () => phoneAndPinViewModel.KeypadModel.ProcessOnNumberButtonClicked("1"), Function = "TTSSkipToSpeechPart", Value = TTSConstants.HasDigitWithoutInstructions, Text = "One" });
                    speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "2", Action = () => phoneAndPinViewModel.KeypadModel.ProcessOnNumberButtonClicked("2"), Function = "TTSSkipToSpeechPart", Value = TTSConstants.HasDigitWithoutInstructions, Text = "Two" });
                    speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "3", Action = () => phoneAndPinViewModel.KeypadModel.ProcessOnNumberButtonClicked("3"), Function = "TTSSkipToSpeechPart", Value = TTSConstants.HasDigitWithoutInstructions, Text = "Three" });
                    speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "4", Action = () => phoneAndPinViewModel.KeypadModel.ProcessOnNumberButtonClicked("4"), Function = "TTSSkipToSpeechPart", Value = TTSConstants.HasDigitWithoutInstructions, Text = "Four" });
                    speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "5", Action = () => phoneAndPinViewModel.KeypadModel.ProcessOnNumberButtonClicked("5"), Function = "TTSSkipToSpeechPart", Value = TTSConstants.HasDigitWithoutInstructions, Text = "Five" });
                    speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "6", Action = () => phoneAndPinViewModel.KeypadModel.ProcessOnNumberButtonClicked("6"), Function = "TTSSkipToSpeechPart", Value = TTSConstants.HasDigitWithoutInstructions, Text = "Six" });
                    speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "7", Action = () => phoneAndPinViewModel.KeypadModel.ProcessOnNumberButtonClicked("7"), Function = "TTSSkipToSpeechPart", Value = TTSConstants.HasDigitWithoutInstructions, Text = "Seven" });
                    speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "8", Action = () => phoneAndPinViewModel.KeypadModel.ProcessOnNumberButtonClicked("8"), Function = "TTSSkipToSpeechPart", Value = TTSConstants.HasDigitWithoutInstructions, Text = "Eight" });
                    speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "9", Action = () => phoneAndPinViewModel.KeypadModel.ProcessOnNumberButtonClicked("9"), Function = "TTSSkipToSpeechPart", Value = TTSConstants.HasDigitWithoutInstructions, Text = "Nine" });
                    speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "0", Action = () => phoneAndPinViewModel.KeypadModel.ProcessOnNumberButtonClicked("0"), Function = "TTSSkipToSpeechPart", Value = TTSConstants.HasDigitWithoutInstructions, Text = "Zero" });
                    // Header and subheader come from the view model at refresh time, so they
                    // follow whatever the screen currently shows.
                    speechPart.Texts.Add(new TextPart() { Text = phoneAndPinViewModel.HeaderLabelText });
                    speechPart.Texts.Add(new TextPart() { Text = phoneAndPinViewModel.SubHeadLabelText });
                    speechPart.Texts.Add(new TextPart() { Text = "Please enter your phone number and pin with the help of the keypad." });
                    speechPart.Texts.Add(new TextPart() { Text = "The keypad is located below the screen." });
                    speechPart.Texts.Add(new TextPart() { Text = "The numbers are arranged in a standard telephone keypad pattern." });
                    // PinConfirmVisibility selects the sign-up wording (three fields) or the
                    // sign-in wording (two fields). This matches the field cycle AddPlusKeyAction
                    // builds from the same flag.
                    if (phoneAndPinViewModel.PinConfirmVisibility == Visibility.Visible)
                    {
                        speechPart.Texts.Add(new TextPart() { Text = "Pressing plus switches between phone, pin and confirm pin." });
                        speechPart.Texts.Add(new TextPart() { Text = "Pressing cancel will go back without signing up." });
                    }
                    else
                    {
                        speechPart.Texts.Add(new TextPart() { Text = "Pressing plus switches between phone and pin." });
                        speechPart.Texts.Add(new TextPart() { Text = "Pressing cancel will go back without signing in." });
                    }
                    // The TAB hint and mapping are added last, and only when the terms bar is
                    // visible at refresh time.
                    AddTabKeyActionForTerms(speechPart, phoneAndPinViewModel, "Press Tab to hear terms and conditions.");
                }
            };
            speechControl.SpeechParts.Add(speechPart);
        }

        /// <summary>
        /// Maps PLUS to cycle the focused field. With PIN confirmation visible the cycle is Phone,
        /// Pin, PinConfirm, Phone. Without it the cycle is Phone, Pin, Phone. The focus and the
        /// visibility are read when the key is pressed, not when the part refreshes. If focus is on
        /// any other display type, the key does nothing. No Function is set, so the current part
        /// stays active.
        /// </summary>
        private static void AddPlusKeyAction(ISpeechPart speechPart, PhoneAndPinViewModel phoneAndPinViewModel)
        {
            speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "PLUS", Action = () => {
                if (phoneAndPinViewModel.DisplayTypeFocus == PhoneAndPinViewModel.DisplayType.Phone)
                {
                    phoneAndPinViewModel.ProcessOnDisplayClicked(PhoneAndPinViewModel.DisplayType.Pin);
                }
                else if (phoneAndPinViewModel.DisplayTypeFocus == PhoneAndPinViewModel.DisplayType.Pin)
                {
                    // From Pin, focus goes to PinConfirm only if that field is visible at press
                    // time; otherwise it wraps back to Phone.
                    if (phoneAndPinViewModel.PinConfirmVisibility == Visibility.Visible)
                    {
                        phoneAndPinViewModel.ProcessOnDisplayClicked(PhoneAndPinViewModel.DisplayType.PinConfirm);
                    }
                    else
                    {
                        phoneAndPinViewModel.ProcessOnDisplayClicked(PhoneAndPinViewModel.DisplayType.Phone);
                    }
                }
                else if (phoneAndPinViewModel.DisplayTypeFocus == PhoneAndPinViewModel.DisplayType.PinConfirm)
                {
                    phoneAndPinViewModel.ProcessOnDisplayClicked(PhoneAndPinViewModel.DisplayType.Phone);
                }
            }});
        }

        /// <summary>
        /// Read-back part for entered values, Sequence 2, with StartPause 500 and EndPause 1000.
        /// The entry part routes here when phone and PIN are filled, and the Terms and JoinTextClub
        /// parts can return here. It speaks what was typed and then the full key instructions.
        /// </summary>
        private static void AddSpeechPartHasDigitWithInstructions(ISpeechControl speechControl, System.Func<PhoneAndPinViewModel> getPhoneAndPinViewModelFunction)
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
                PhoneAndPinViewModel phoneAndPinViewModel = getPhoneAndPinViewModelFunction();
                if (phoneAndPinViewModel != null)
                {
                    AddPlusKeyAction(speechPart, phoneAndPinViewModel);
                    // ENTER leads on to the quiet HasDigitWithoutInstructions part, unless the
                    // text-club option redirects it to JoinTextClub.
                    AddEnterKeyAction(speechPart, phoneAndPinViewModel, TTSConstants.HasDigitWithoutInstructions);
                    speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "CANCEL", Action = () => phoneAndPinViewModel.ProcessOnStartButtonClicked(), Text = "CANCEL" });
                    // MINUS acts as backspace and CLEAR empties the current field. Both then skip
                    // to the quiet part, just like a digit key.
                    speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "MINUS", Action = () => phoneAndPinViewModel.KeypadModel.ProcessOnBackButtonClicked(), Function = "TTSSkipToSpeechPart", Value = TTSConstants.HasDigitWithoutInstructions, Text = "BACK" });
                    speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "CLEAR", Action = () => phoneAndPinViewModel.KeypadModel.ProcessOnClearAllButtonClicked(), Function = "TTSSkipToSpeechPart", Value = TTSConstants.HasDigitWithoutInstructions, Text = "CLEAR ALL" });
                    speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "1", Action = () => phoneAndPinViewModel.KeypadModel.ProcessOnNumberButtonClicked("1"), Function = "TTSSkipToSpeechPart", Value = TTSConstants.HasDigitWithoutInstructions, Text = "One" });
                    speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "2", Action = () => phoneAndPinViewModel.KeypadModel.ProcessOnNumberButtonClicked("2"), Function = "TTSSkipToSpeechPart", Value = TTSConstants.HasDigitWithoutInstructions, Text = "Two" });
                    speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "3", Action = () => phoneAndPinViewModel.KeypadModel.ProcessOnNumberButtonClicked("3"), Function = "TTSSkipToSpeechPart", Value = TTSConstants.HasDigitWithoutInstructions, Text = "Three" });
                    speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "4", Action = () => phoneAndPinViewModel.KeypadModel.ProcessOnNumberButtonClicked("4"), Function = "TTSSkipToSpeechPart", Value = TTSConstants.HasDigitWithoutInstructions, Text = "Four" });
                    speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "5", Action = () => phoneAndPinViewModel.KeypadModel.ProcessOnNumberButtonClicked("5"), Function = "TTSSkipToSpeechPart", Value = TTSConstants.HasDigitWithoutInstructions, Text = "Five" });
                    speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "6", Action = () => phoneAndPinViewModel.KeypadModel.ProcessOnNumberButtonClicked("6"), Function = "TTSSkipToSpeechPart", Value = TTSConstants.HasDigitWithoutInstructions, Text = "Six" });
                    speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "7", Action = () => phoneAndPinViewModel.KeypadModel.ProcessOnNumberButtonClicked("7"), Function = "TTSSkipToSpeechPart", Value = TTSConstants.HasDigitWithoutInstructions, Text = "Seven" });
                    speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "8", Action = () => phoneAndPinViewModel.KeypadModel.ProcessOnNumberButtonClicked("8"), Function = "TTSSkipToSpeechPart", Value = TTSConstants.HasDigitWithoutInstructions, Text = "Eight" });
                    speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "9", Action = () => phoneAndPinViewModel.KeypadModel.ProcessOnNumberButtonClicked("9"), Function = "TTSSkipToSpeechPart", Value = TTSConstants.HasDigitWithoutInstructions, Text = "Nine" });
                    speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "0", Action = () => phoneAndPinViewModel.KeypadModel.ProcessOnNumberButtonClicked("0"), Function = "TTSSkipToSpeechPart", Value = TTSConstants.HasDigitWithoutInstructions, Text = "Zero" });
                    // The phone is read back only when non-empty. The spoken value comes from
                    // TTSPhoneDisplayText, not the raw PhoneDisplayText tested in the condition.
                    if (phoneAndPinViewModel.PhoneDisplayText.Length > 0)
                    {
                        speechPart.Texts.Add(new TextPart() { Text = string.Format("You have entered {0} as your phone number.", phoneAndPinViewModel.TTSPhoneDisplayText) });
                    }
                    // A PIN equal to the default placeholder is treated as not entered, so the
                    // placeholder is never read out as a PIN. The confirmation field below uses
                    // the same rule.
                    if (phoneAndPinViewModel.PinDisplayText != Resources.phone_and_pin_default_pin_display && phoneAndPinViewModel.PinDisplayText.Length > 0)
                    {
                        speechPart.Texts.Add(new TextPart() { Text = string.Format("You have entered {0} as your pin.", phoneAndPinViewModel.TTSPinDisplayText) });
                    }
                    if (phoneAndPinViewModel.PinConfirmDisplayText != Resources.phone_and_pin_default_pin_display && phoneAndPinViewModel.PinConfirmDisplayText.Length > 0)
                    {
                        speechPart.Texts.Add(new TextPart() { Text = string.Format("You have entered {0} as your pin confirmation.", phoneAndPinViewModel.TTSPinConfirmDisplayText) });
                    }
                    // The "press enter" prompt depends on IsSignInButtonEnabled at refresh time.
                    // The ENTER key itself is mapped regardless.
                    if (phoneAndPinViewModel.IsSignInButtonEnabled)
                    {
                        speechPart.Texts.Add(new TextPart() { Text = "If these are correct, press the enter key." });
                    }
                    speechPart.Texts.Add(new TextPart() { Text = "Pressing clear clears all the digits from the current field." });
                    speechPart.Texts.Add(new TextPart() { Text = "To remove a single digit, press the minus key, which acts as the backspace key." });
                    if (phoneAndPinViewModel.PinConfirmVisibility == Visibility.Visible)
                    {
                        speechPart.Texts.Add(new TextPart() { Text = "Pressing plus switches between phone, pin and confirm pin." });
                        speechPart.Texts.Add(new TextPart() { Text = "Pressing cancel will go back without signing up." });
                    }
                    else
                    {
                        speechPart.Texts.Add(new TextPart() { Text = "Pressing plus switches between phone and pin." });
                        speechPart.Texts.Add(new TextPart() { Text = "Pressing cancel will go back without signing in." });
                    }
                    AddTabKeyActionForTerms(speechPart, phoneAndPinViewModel, "Press Tab to hear terms and conditions.");
                }
            };
            speechControl.SpeechParts.Add(speechPart);
        }

        /// <summary>
        /// Maps ENTER in one of two ways. If the text-club option is visible, ENTER does nothing
        /// itself and skips to JoinTextClub, where sign-in happens. Otherwise ENTER signs in only
        /// when the sign-in button is enabled, then skips to nextSpeechPart either way. For
        /// example, from HasDigitWithInstructions the caller passes HasDigitWithoutInstructions,
        /// and from the quiet part it passes HasDigitWithInstructions.
        /// </summary>
        private static void AddEnterKeyAction(ISpeechPart speechPart, PhoneAndPinViewModel phoneAndPinViewModel, string nextSpeechPart)
        {
            if (phoneAndPinViewModel.TextClubOptionVisibility == Visibility.Visible)
            {
                // The empty action means this mapping exists only for its skip to the text-club
                // part.
                speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "ENTER", Action = () => { return; }, Function = "TTSSkipToSpeechPart", Value = TTSConstants.JoinTextClub, Text = "ENTER" });
            }
            else
            {
                speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "ENTER", Action = () => { if (phoneAndPinViewModel.IsSignInButtonEnabled) { phoneAndPinViewModel.ProcessOnSignInButtonClicked(); } }, Function = "TTSSkipToSpeechPart", Value = nextSpeechPart, Text = "ENTER" });
            }
        }

        /// <summary>
        /// Maps TAB to skip to the Terms part, but only while the terms bar is visible at refresh
        /// time. The instructions text is spoken only when it is neither null nor empty, so passing
        /// string.Empty maps the key silently.
        /// </summary>
        private static void AddTabKeyActionForTerms(ISpeechPart speechPart, PhoneAndPinViewModel phoneAndPinViewModel, string instructions)
        {
            if (phoneAndPinViewModel.TermsBarVisibility == Visibility.Visible)
            {
                speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "TAB", Action = () => { return; }, Function = "TTSSkipToSpeechPart", Value = TTSConstants.Terms, Text = "tab" });
                if (!string.IsNullOrEmpty(instructions))
                {
                    speechPart.Texts.Add(new TextPart() { Text = instructions });
                }
            }
        }

        /// <summary>
        /// Quiet part, Sequence 3, with StartPause 1000 and EndPause 5000. It has key mappings but
        /// no text, so it gives the user time to keep typing. Digits, MINUS and CLEAR skip back to
        /// this same part, so each keystroke replays the silent wait. Pressing ENTER with no
        /// text-club option leads back to the read-back part.
        /// </summary>
        private static void AddSpeechPartHasDigitWithoutInstructions(ISpeechControl speechControl, System.Func<PhoneAndPinViewModel> getPhoneAndPinViewModelFunction)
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
                PhoneAndPinViewModel phoneAndPinViewModel = getPhoneAndPinViewModelFunction();
                if (phoneAndPinViewModel != null)
                {
                    AddPlusKeyAction(speechPart, phoneAndPinViewModel);
                    AddEnterKeyAction(speechPart, phoneAndPinViewModel, TTSConstants.HasDigitWithInstructions);
                    // An empty instructions string maps TAB without adding any spoken hint to this
                    // silent part.
                    AddTabKeyActionForTerms(speechPart, phoneAndPinViewModel, string.Empty);
                    // As in the other entry parts, CANCEL calls the start-button handler with no
                    // speech skip.
                    speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "CANCEL", Action = () => phoneAndPinViewModel.ProcessOnStartButtonClicked(), Text = "CANCEL" });
                    speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "MINUS", Action = () => phoneAndPinViewModel.KeypadModel.ProcessOnBackButtonClicked(), Function = "TTSSkipToSpeechPart", Value = TTSConstants.HasDigitWithoutInstructions, Text = "BACK" });
                    speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "CLEAR", Action = () => phoneAndPinViewModel.KeypadModel.ProcessOnClearAllButtonClicked(), Function = "TTSSkipToSpeechPart", Value = TTSConstants.HasDigitWithoutInstructions, Text = "CLEAR ALL" });
                    speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "1", Action = () => phoneAndPinViewModel.KeypadModel.ProcessOnNumberButtonClicked("1"), Function = "TTSSkipToSpeechPart", Value = TTSConstants.HasDigitWithoutInstructions, Text = "One" });
                    speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "2", Action = () => phoneAndPinViewModel.KeypadModel.ProcessOnNumberButtonClicked("2"), Function = "TTSSkipToSpeechPart", Value = TTSConstants.HasDigitWithoutInstructions, Text = "Two" });
                    speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "3", Action = () => phoneAndPinViewModel.KeypadModel.ProcessOnNumberButtonClicked("3"), Function = "TTSSkipToSpeechPart", Value = TTSConstants.HasDigitWithoutInstructions, Text = "Three" });
                    speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "4", Action = () => phoneAndPinViewModel.KeypadModel.ProcessOnNumberButtonClicked("4"), Function = "TTSSkipToSpeechPart", Value = TTSConstants.HasDigitWithoutInstructions, Text = "Four" });
                    speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "5", Action = () => phoneAndPinViewModel.KeypadModel.ProcessOnNumberButtonClicked("5"), Function = "TTSSkipToSpeechPart", Value = TTSConstants.HasDigitWithoutInstructions, Text = "Five" });
                    speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "6", Action = () => phoneAndPinViewModel.KeypadModel.ProcessOnNumberButtonClicked("6"), Function = "TTSSkipToSpeechPart", Value = TTSConstants.HasDigitWithoutInstructions, Text = "Six" });
                    speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "7", Action = () => phoneAndPinViewModel.KeypadModel.ProcessOnNumberButtonClicked("7"), Function = "TTSSkipToSpeechPart", Value = TTSConstants.HasDigitWithoutInstructions, Text = "Seven" });
                    speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "8", Action = () => phoneAndPinViewModel.KeypadModel.ProcessOnNumberButtonClicked("8"), Function = "TTSSkipToSpeechPart", Value = TTSConstants.HasDigitWithoutInstructions, Text = "Eight" });
                    speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "9", Action = () => phoneAndPinViewModel.KeypadModel.ProcessOnNumberButtonClicked("9"), Function = "TTSSkipToSpeechPart", Value = TTSConstants.HasDigitWithoutInstructions, Text = "Nine" });
                    speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "0", Action = () => phoneAndPinViewModel.KeypadModel.ProcessOnNumberButtonClicked("0"), Function = "TTSSkipToSpeechPart", Value = TTSConstants.HasDigitWithoutInstructions, Text = "Zero" });
                }
            };
            speechControl.SpeechParts.Add(speechPart);
        }

        /// <summary>
        /// Terms part, Sequence 4. It exists only when the terms bar was visible at build time, and
        /// the entry parts reach it through TAB. It speaks how to leave, how to open the full
        /// document, and then the terms title and text.
        /// </summary>
        private static void AddSpeechPartTerms(ISpeechControl speechControl, System.Func<PhoneAndPinViewModel> getPhoneAndPinViewModelFunction)
        {
            ISpeechPart speechPart = new SpeechPart
            {
                Name = TTSConstants.Terms,
                Sequence = 4,
                KeySequenceDelay = 0,
                Loop = false,
                StartPause = 100,
                EndPause = 0
            };
            speechPart.Refresh = () =>
            {
                speechPart.Clear();
                PhoneAndPinViewModel viewModel = getPhoneAndPinViewModelFunction();
                if (viewModel != null)
                {
                    // The return target is chosen at refresh time. The no-digit part is the
                    // default, and the has-digit part is used if any of phone, PIN or PIN
                    // confirmation is non-null and non-empty. Unlike the entry part's check, there
                    // is no comparison with the default PIN placeholder here. For example, all
                    // three fields empty gives HasNoDigitWithInstructions, and phone "7" alone
                    // gives HasDigitWithInstructions.
                    string noDigitWithInstructionsOrHasDigits = TTSConstants.HasNoDigitWithInstructions;
                    if (!string.IsNullOrEmpty(viewModel.PhoneDisplayText) || !string.IsNullOrEmpty(viewModel.PinConfirmDisplayText) || !string.IsNullOrEmpty(viewModel.PinDisplayText))
                    {
                        noDigitWithInstructionsOrHasDigits = TTSConstants.HasDigitWithInstructions;
                    }
                    // A plain MapKeyPress carries no action, so CANCEL here only skips back to the
                    // chosen entry part.
                    speechPart.Events.Add(new MapKeyPress() { KeyCode = "CANCEL", Function = "TTSSkipToSpeechPart", Value = noDigitWithInstructionsOrHasDigits, Text = "cancel" });
                    // Key 1 opens the terms through the view model and then skips back to the same
                    // entry part that CANCEL uses.
                    speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "1", Action = () => viewModel.ProcessOnTermsButtonClicked(), Function = "TTSSkipToSpeechPart", Value = noDigitWithInstructionsOrHasDigits, Text = "Terms" });
                    speechPart.Texts.Add(new TextPart() { Text = "To return to phone and pin entry press the cancel key." });
                    speechPart.Texts.Add(new TextPart() { Text = "To hear the complete terms and conditions document press 1." });
                    // Title and full terms text follow the two spoken instructions, so the way out
                    // is announced before the long document.
                    speechPart.Texts.Add(new TextPart() { Text = viewModel.TermsTitleText });
                    speechPart.Texts.Add(new TextPart() { Text = viewModel.TermsText });
                }
            };
            speechControl.SpeechParts.Add(speechPart);
        }

        /// <summary>
        /// Text-club part, Sequence 5. It exists only when the text-club option was visible at
        /// build time, and it is reached through ENTER from the entry parts. This part, not those,
        /// performs sign-in when the option is shown.
        /// </summary>
        private static void AddSpeechPartJoinTextClub(ISpeechControl speechControl, System.Func<PhoneAndPinViewModel> getPhoneAndPinViewModelFunction)
        {
            ISpeechPart speechPart = new SpeechPart
            {
                Name = TTSConstants.JoinTextClub,
                Sequence = 5,
                KeySequenceDelay = 0,
                Loop = false,
                StartPause = 100,
                EndPause = 0
            };
            speechPart.Refresh = () =>
            {
                speechPart.Clear();
                PhoneAndPinViewModel viewModel = getPhoneAndPinViewModelFunction();
                if (viewModel != null)
                {
                    // Same return-target rule as the Terms part: the has-digit part as soon as any
                    // of the three fields is non-empty.
                    string noDigitWithInstructionsOrHasDigits = TTSConstants.HasNoDigitWithInstructions;
                    if (!string.IsNullOrEmpty(viewModel.PhoneDisplayText) || !string.IsNullOrEmpty(viewModel.PinConfirmDisplayText) || !string.IsNullOrEmpty(viewModel.PinDisplayText))
                    {
                        noDigitWithInstructionsOrHasDigits = TTSConstants.HasDigitWithInstructions;
                    }
                    // SignUpForTextClub decides which single toggle key is mapped in this refresh:
                    // key 2 hides the check mark when already signed up, key 1 shows it otherwise.
                    // Both use TTSRepeatSpeechPart with no Value, so the toggle stays within this
                    // part instead of skipping elsewhere.
                    if (viewModel.SignUpForTextClub)
                    {
                        speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "2", Action = () => viewModel.CheckMarkVisibility = Visibility.Hidden, Function = "TTSRepeatSpeechPart", Text = "2" });
                        speechPart.Texts.Add(new TextPart() { Text = "If you do not wish to receive text messages with special deals press 2." });
                    }
                    else
                    {
                        speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "1", Action = () => viewModel.CheckMarkVisibility = Visibility.Visible, Function = "TTSRepeatSpeechPart", Text = "1" });
                        speechPart.Texts.Add(new TextPart() { Text = "To join our text club to get special deals press 1." });
                    }
                    // CANCEL returns to phone and PIN entry without signing in.
                    speechPart.Events.Add(new MapKeyPress() { KeyCode = "CANCEL", Function = "TTSSkipToSpeechPart", Value = noDigitWithInstructionsOrHasDigits, Text = "cancel" });
                    // ENTER signs in only when the sign-in button is enabled, but skips back to
                    // the chosen entry part either way. If sign-in is not enabled, the user lands
                    // back in entry with the read-back or no-digit instructions.
                    speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "ENTER", Action = () => { if (viewModel.IsSignInButtonEnabled) { viewModel.ProcessOnSignInButtonClicked(); } }, Function = "TTSSkipToSpeechPart", Value = noDigitWithInstructionsOrHasDigits, Text = "ENTER" });
                    // These spoken instructions follow the toggle prompt added above, so the club
                    // choice is announced first.
                    speechPart.Texts.Add(new TextPart() { Text = "If everything is correct, press the enter key." });
                    speechPart.Texts.Add(new TextPart() { Text = "To return to phone and pin entry press the cancel key." });
                }
            };
            speechControl.SpeechParts.Add(speechPart);
        }
    }
}
