/*
 * Builds the spoken keyboard for a kiosk text-to-speech interface, where a phone-style keypad
 * drives an on-screen keyboard logic object. AddSpeechParts records the starting text or code mode
 * and registers one speech part. That part's Refresh delegate rebuilds, on every refresh, the
 * key-press events and the instruction texts for the current keyboard mode. Each key event pairs
 * an Action, which edits the keyboard logic, with an ActionText, which returns the sentence to
 * speak and often reads back what the Action just changed. Static state (the text/code mode and a
 * one-time prompt) is shared by all these delegates and carries over from one refresh to the next.
 */
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Rental.UI.ControllersLogic;
using Brarito.Rental.UI.Controls;

namespace Brarito.Rental.Services.Controllers
{
    /// <summary>
    /// Speech controller for keyboard entry; every member is static, so the mode and prompt state
    /// below belong to the class, not to one keyboard instance.
    /// </summary>
    public class KeyboardTTSController : BaseTTSController<KeyboardTTSController, Brarito.Rental.UI.ControllersLogic.KeyboardLogic>
    {
        /// <summary>
        /// True means read-back keys speak KeyboardText, false means they speak KeyboardCode. It is
        /// set when the part is registered and updated after a MAIL or CODE key press, so every
        /// event delegate sees the latest value.
        /// </summary>
        private static bool TextMode { get; set; } = true;

        /// <summary>
        /// Entry point: stops the idle timer, captures the initial mode, then registers the
        /// keyboard part. The part's events and texts are not built here; they are built each time
        /// the part's Refresh delegate runs.
        /// </summary>
        public static void AddSpeechParts(ISpeechControl speechControl, Brarito.Rental.UI.ControllersLogic.KeyboardLogic model)
        {
            StopIdleTimer();
            // Must be set before any read-back key runs, because GetCharacterMessage picks the
            // field to read from this value.
            TextMode = model.InitControlTextMode();
            // Set up speech.
            AddSpeechPartKeyboard(speechControl, model);
        }
        /// <summary>
        /// The name "Keyboard" here is the same string given to the speech part as its Name, so
        /// control-key events whose Value is this constant point at that part.
        /// </summary>
        private class TTSConstants
        {
            public const string Keyboard = "Keyboard";
        }
        /// <summary>
        /// Set by the TAB handler and spoken once by the next refresh that has instructions off,
        /// which then sets it back to null.
        /// </summary>
        private static string Prompt { get; set; }

        #region Speech Parts
        /// <summary>
        /// Builds the sentence for a key press. The character argument is already the spoken form
        /// from ConvertToWord. "pound sign" selects a read-back of the current field, chosen by key
        /// code; any other value is announced as the selected character. Returns null when a
        /// read-back is requested on an empty field, or when the code matches no read-back case.
        /// </summary>
        private static string GetCharacterMessage(string code, string character, Brarito.Rental.UI.ControllersLogic.KeyboardLogic keyboardLogic)
        {
            // In password mode (TextMode false) the read-back reads the code field instead of the
            // visible text field.
            string keyboardText = (TextMode ? keyboardLogic.Model.KeyboardText : keyboardLogic.Model.KeyboardCode);

            string message = null;
            // The reader keys PLUS8 and PLUS9 are registered with "#", which ConvertToWord turns
            // into "pound sign". A typed pound sign is registered as "POUND", which converts to
            // "#", so it falls to the else branch and is announced like any other character.
            if (character == "pound sign")
            {
                if (!string.IsNullOrEmpty(keyboardText))
                {

                    // The key code chooses the wording of the read-back; a code not listed here
                    // leaves message null and nothing is returned.
                    switch (code)
                    {
                        case "PLUS0":
                        case "PLUS1":
                        case "PLUS2":
                        case "PLUS3":
                            message = string.Format("The email domain you have selected is {0}.", keyboardText);
                            break;
                        case "PLUS4":
                            message = string.Format("The domain text you have selected is {0}.", keyboardText);
                            break;
                        case "PLUS8":
                            message = string.Format("The text you have entered is {0}.", keyboardText);
                            break;
                        // Spells the field character by character. For example, "Ab1" becomes ",
                        // capital A,, 'b', '1'", giving "The characters you entered are , capital
                        // A,, 'b', '1'."
                        case "PLUS9":
                            string tempMessage = "";
                            foreach (char character1 in keyboardText)
                            {
                                // Named symbols come back without a leading comma, so "a b" spells
                                // as ", 'a'space, 'b'".
                                tempMessage += ConvertToWord(character1.ToString());
                            }
                            message = string.Format("The characters you entered are {0}.", tempMessage);
                            break;
                    }
                }
            }
            else
            {
                // For example, key "22" with "a" arrives as ", 'a'" and yields "You have selected
                // the keyboard character , 'a'." Multi-character entries such as "@gmail.com"
                // arrive unchanged.
                message = string.Format("You have selected the keyboard character {0}.", character);
            }

            return message;
        }

        /// <summary>
        /// Turns one key value into its spoken form. Listed punctuation maps to a name, "POUND"
        /// maps back to the literal "#", and single letters and digits are wrapped with a leading
        /// comma. Any other multi-character value is returned as is.
        /// </summary>
        private static string ConvertToWord(string character)
        {
            switch (character)
            {
                case " ":
                    return "space";
                case "_":
                    return "underscore";
                case "-":
                    return "hyphen";
                case ".":
                    return "dot";
                case "!":
                    return "exclamation mark";
                case "#":
                    return "pound sign";
                case "$":
                    return "dollar sign";
                case "%":
                    return "percent sign";
                case "^":
                    return "caret";
                case "&":
                    return "ampersand";
                case "*":
                    return "asterisk";
                case "(":
                    return "left parenthesis";
                case ")":
                    return "right parenthesis";
                case "?":
                    return "question mark";
                case "<":
                    return "less-than sign";
                case ">":
                    return "greater-than sign";
                case "~":
                    return "tilde sign";
                case "`":
                    return "acute sign";
                case "+":
                    return "plus sign";
                case "=":
                    return "equal sign";
                case "{":
                    return "open brace";
                case "}":
                    return "close brace";
                case "[":
                    return "open bracket";
                case "]":
                    return "closed bracket";
                case "|":
                    return "pipe";
                case "\\":
                    return "backslash";
                case "/":
                    return "forward slash";
                case ":":
                    return "colon";
                case ";":
                    return "semicolon";
                case "\"":
                    return "double quote mark";
                case "'":
                    return "single quote mark";
                case ",":
                    return "comma";
                case "POUND":
                    return "#";
                default:
                    {
                        // Single characters not named above are letters, digits or unlisted
                        // symbols; only single-character input reaches the letter formatting.
                        if (character.Length == 1)
                        {
                            if (char.IsLetter(character[0]) && char.IsUpper(character[0]))
                            {
                                // Only "A" gets a trailing comma: "A" gives ", capital A," while
                                // "B" gives ", capital B".
                                return string.Format(", capital {0}{1}", character, character == "A" ? "," : "");
                            }
                            // Lowercase letters, digits and unlisted symbols are quoted: "7" gives
                            // ", '7'".
                            return string.Format(", '{0}'", character);
                        }
                        // Multi-character values such as "@yahoo.com", ".com", "MAIL" or "CODE"
                        // pass through unchanged.
                        return character;
                    }
            }
        }

        /// <summary>
        /// Registers one key code that either types a character, runs a command (MAIL, CODE, a
        /// domain, .com) or, for "#", only triggers a read-back. The two flags are captured locals,
        /// so each call gets its own pair, shared only by that event's Action and ActionText.
        /// </summary>
        private static void AddAlphaCharacterEvent(ISpeechPart speechPart, 
                                                             Brarito.Rental.UI.ControllersLogic.KeyboardLogic keyboardLogic,
                                                             string keyCode, 
                                                             string alphaCharacter)
        {
            // Set by Action and read by ActionText, so ActionText depends on Action having run
            // first for the same press. Nothing here sets them back to false, so a flag stays set
            // for the life of this event object; Refresh rebuilds the events, which gives fresh
            // flags.
            bool specialKey = false;
            bool commandKey = false;
            speechPart.Events.Add(
                new MapKeyPressToAction
                {
                    KeyCode = keyCode,
                    Action = () =>
                    {
                        // "#" marks the read-back keys PLUS8 and PLUS9: the field is left
                        // unchanged and only ActionText speaks.
                        if (alphaCharacter != "#")
                        {
                            // In promo-code mode every value is typed literally, with no command
                            // or domain handling.
                            if (keyboardLogic.KeyboardMode != Brarito.Rental.UI.Controls.KeyboardMode.PromoCode)
                            {
                                switch (alphaCharacter)
                                {
                                    // CODE and MAIL switch the logic between password and email
                                    // entry; ActionText then reads the mode back into TextMode.
                                    case "CODE":
                                        keyboardLogic.SetControlTextMode(false);
                                        commandKey = true;
                                        break;
                                    case "MAIL":
                                        keyboardLogic.SetControlTextMode(true);
                                        commandKey = true;
                                        break;
                                    // Domain keys append the domain through their own command
                                    // instead of typing each character.
                                    case "@yahoo.com":
                                    case "@gmail.com":
                                    case "@hotmail.com":
                                    case "@aol.com":
                                        keyboardLogic.DomainButtonCommand_Execute(alphaCharacter);
                                        specialKey = true;
                                        break;
                                    case ".com":
                                        keyboardLogic.DotComButtonCommand_Execute(alphaCharacter);
                                        specialKey = true;
                                        break;
                                    // Types a literal "#". The value "#" itself cannot be used
                                    // here because it is reserved for the read-back keys.
                                    case "POUND":
                                        keyboardLogic.KeyButtonCommand_Execute("#");
                                        break;
                                    default:
                                        keyboardLogic.KeyButtonCommand_Execute(alphaCharacter);
                                        break;
                                }
                            }
                            else
                            {
                                keyboardLogic.KeyButtonCommand_Execute(alphaCharacter);
                            }
                        }
                    },
                    ActionText = () =>
                    {
                        // After a domain key, an empty text field makes the spoken message ask for
                        // an email name first. This checks KeyboardText even when TextMode is
                        // false.
                        if (specialKey && keyboardLogic.Model.KeyboardText.Length == 0)
                        {
                            return "Your selection could not be entered. Please enter an email name, then a domain selection.";
                        }

                        // Re-reads the mode from the logic after MAIL or CODE, so later read-backs
                        // use the field that matches the new mode.
                        if (commandKey)
                        {
                            TextMode = keyboardLogic.GetControlTextMode();
                            if (!TextMode)
                            {
                                return "Please enter your password.";
                            }
                            return "Please enter your email address.";
                        }
                        // Plain characters and domain keys fall through to the normal
                        // announcement, built from the key code and the spoken form of the value.
                        return GetCharacterMessage(keyCode, ConvertToWord(alphaCharacter), keyboardLogic);
                    }
                }
            );
        }
        #endregion

        /// <summary>
        /// Adds every key event to one speech part: control keys first, then character keys chosen
        /// by keyboard mode. Within any one mode each key code is registered only once. The digit
        /// codes give multi-tap entry: a digit alone types the digit, repeats type letters, and a
        /// PLUS prefix types the capital.
        /// </summary>
        private static void AddStandardKeyPress(ISpeechPart speechPart, Brarito.Rental.UI.ControllersLogic.KeyboardLogic keyboardLogic)
        {
            speechPart.Events.Add(
                new MapKeyPressToAction()
                    {
                        KeyCode = "ENTER",
                        Function = "TTSRepeatSpeechPart",
                        Value = TTSConstants.Keyboard,
                        Action = () =>
                        {
                            // ENTER continues only when the logic accepts the text; otherwise the
                            // logic's error message is added to this part's texts.
                            if (keyboardLogic.ValidateKeyboardText())
                            {
                                keyboardLogic.ContinueButtonExecute();
                            }
                            else
                            {
                                // The added text lasts only until the next Refresh, which rebuilds
                                // the part's texts.
                                speechPart.Texts.Add(new TextPart { Text = keyboardLogic.Model.KeyboardError });
                            }
                        }
                    });

            // MINUS acts as backspace. ActionText looks at the field after the removal: "ab"
            // becomes "a" and the removal is spoken, while "a" becomes "" and null is returned, so
            // nothing is said.
            speechPart.Events.Add(
                new MapKeyPressToAction()
                    {
                        KeyCode = "MINUS",
                        Function = "TTSNextSpeechPart",
                        Value = TTSConstants.Keyboard,
                        Action = () => keyboardLogic.BackButtonCommand_Execute(),
                        ActionText = () => keyboardLogic.Model.KeyboardText.Length > 0 ? "You have removed the last character entered." : null,
                    });

            // CLEAR speaks its confirmation only if the field is empty once the clear has run;
            // otherwise ActionText returns null.
            speechPart.Events.Add(
                new MapKeyPressToAction()
                    {
                        KeyCode = "CLEAR",
                        Function = "TTSNextSpeechPart",
                        Value = TTSConstants.Keyboard,
                        Action = () => keyboardLogic.ClearButtonCommand_Execute(),
                        ActionText = () => keyboardLogic.Model.KeyboardText.Length == 0 ? "You have removed all characters entered." : null
                    });

			// CANCEL has no ActionText, so it speaks nothing of its own.
			speechPart.Events.Add(
				new MapKeyPressToAction()
					{
						KeyCode = "CANCEL",
						Function = "TTSRepeatSpeechPart",
						Value = TTSConstants.Keyboard,
						Action = () => keyboardLogic.CancelButtonCommand_Execute(),
					});

			// TAB turns the instructions off for this keyboard.
			speechPart.Events.Add(
				new MapKeyPressToAction()
                    {
                        KeyCode = "TAB",
                        Function = "TTSRepeatSpeechPart",
                        Value = TTSConstants.Keyboard,
                        Action = () =>
                            {
                                // With Instructions false, the next Refresh takes the
                                // no-instructions branch. The current message text is saved in
                                // Prompt so that branch can speak it once.
                                keyboardLogic.Instructions = false;
                                if (!keyboardLogic.Instructions)
                                {
                                    Prompt = keyboardLogic.Model.MessageText;
                                }
                            }
                    });

            // Email helpers (domains, @, dot, underscore) are offered in every mode except promo
            // code.
            if (keyboardLogic.KeyboardMode != KeyboardMode.PromoCode)
            {
                AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUS0", "@yahoo.com");
                AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUS1", "@gmail.com");
                AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUS2", "@hotmail.com");
                AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUS3", "@aol.com");
                AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUS4", ".com");
                // "PLUS" alone types "@", "PLUSPLUS" types ".", and "PLUSPLUS0" types "_".
                AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUS", "@");
                AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUSPLUS", ".");
                AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUSPLUS0", "_");
            }

            // Only the merged email-and-password mode gets MAIL/CODE switching and the password
            // symbols. Their numbers PLUSPLUS1 through PLUSPLUS27 match the list spoken in the
            // instructions.
            if (keyboardLogic.KeyboardMode == KeyboardMode.MergedEmailAndPassword)
            {
                AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUS5", "MAIL");
                AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUS6", "CODE");

                AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUSPLUS1", "!");
                AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUSPLUS2", "~");
                // Uses "POUND" rather than "#" so that this key types a pound sign instead of
                // triggering a read-back.
                AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUSPLUS3", "POUND");
                AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUSPLUS4", "$");
                AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUSPLUS5", "%");
                AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUSPLUS6", "^");
                AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUSPLUS7", "&");
                AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUSPLUS8", "*");
                AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUSPLUS9", "(");
                AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUSPLUS10", ")");
                AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUSPLUS11", "=");
                AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUSPLUS12", "[");
                AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUSPLUS13", "]");
                AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUSPLUS14", "{");
                AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUSPLUS15", "}");
                AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUSPLUS16", "|");
                AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUSPLUS17", "\\");
                AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUSPLUS18", "/");
                AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUSPLUS19", ";");
                AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUSPLUS20", ":");
                AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUSPLUS21", "'");
                AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUSPLUS22", "\"");
                AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUSPLUS23", ",");
                AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUSPLUS24", "<");
                AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUSPLUS25", ">");
                AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUSPLUS26", "?");
                AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUSPLUS27", "`");
            }

            // Plus and hyphen are available in every mode, promo code included.
            AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUSPLUSPLUS", "+");
            AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUSPLUSMINUS", "-");

            // Read-back keys: PLUS8 speaks the whole field and PLUS9 spells it, through the "pound
            // sign" branch of GetCharacterMessage.
            AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUS8", "#");
            AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUS9", "#");

            // Zero pressed twice types a space; zero and one have no letters.
            AddAlphaCharacterEvent(speechPart, keyboardLogic, "00", " ");
            AddAlphaCharacterEvent(speechPart, keyboardLogic, "0", "0");

            AddAlphaCharacterEvent(speechPart, keyboardLogic, "1", "1");

            // Multi-tap pattern: digit n alone types n, two presses type the key's first letter,
            // and each further press moves one letter on. For example, "2" gives "2", "22" gives
            // "a", "222" gives "b", "2222" gives "c", and "PLUS222" gives "B".
            AddAlphaCharacterEvent(speechPart, keyboardLogic, "2", "2");
            AddAlphaCharacterEvent(speechPart, keyboardLogic, "22", "a");
            AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUS22", "A");

            AddAlphaCharacterEvent(speechPart, keyboardLogic, "222", "b");
            AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUS222", "B");

            AddAlphaCharacterEvent(speechPart, keyboardLogic, "2222", "c");
            AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUS2222", "C");

            AddAlphaCharacterEvent(speechPart, keyboardLogic, "3", "3");
            AddAlphaCharacterEvent(speechPart, keyboardLogic, "33", "d");
            AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUS33", "D");

            AddAlphaCharacterEvent(speechPart, keyboardLogic, "333", "e");
            AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUS333", "E");

            AddAlphaCharacterEvent(speechPart, keyboardLogic, "3333", "f");
            AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUS3333", "F");

            AddAlphaCharacterEvent(speechPart, keyboardLogic, "4", "4");
            AddAlphaCharacterEvent(speechPart, keyboardLogic, "44", "g");
            AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUS44", "G");

            AddAlphaCharacterEvent(speechPart, keyboardLogic, "444", "h");
            AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUS444", "H");

            AddAlphaCharacterEvent(speechPart, keyboardLogic, "4444", "i");
            AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUS4444", "I");

            AddAlphaCharacterEvent(speechPart, keyboardLogic, "5", "5");
            AddAlphaCharacterEvent(speechPart, keyboardLogic, "55", "j");
            AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUS55", "J");

            AddAlphaCharacterEvent(speechPart, keyboardLogic, "555", "k");
            AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUS555", "K");

            AddAlphaCharacterEvent(speechPart, keyboardLogic, "5555", "l");
            AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUS5555", "L");

            AddAlphaCharacterEvent(speechPart, keyboardLogic, "6", "6");
            AddAlphaCharacterEvent(speechPart, keyboardLogic, "66", "m");
            AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUS66", "M");

            AddAlphaCharacterEvent(speechPart, keyboardLogic, "666", "n");
            AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUS666", "N");

            AddAlphaCharacterEvent(speechPart, keyboardLogic, "6666", "o");
            AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUS6666", "O");

            AddAlphaCharacterEvent(speechPart, keyboardLogic, "7", "7");
            AddAlphaCharacterEvent(speechPart, keyboardLogic, "77", "p");
            AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUS77", "P");

            AddAlphaCharacterEvent(speechPart, keyboardLogic, "777", "q");
            AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUS777", "Q");

            AddAlphaCharacterEvent(speechPart, keyboardLogic, "7777", "r");
            AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUS7777", "R");

            // Keys 7 and 9 each carry four letters, so their codes run to five digits ("77777"
            // gives "s", "99999" gives "z").
            AddAlphaCharacterEvent(speechPart, keyboardLogic, "77777", "s");
            AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUS77777", "S");

            AddAlphaCharacterEvent(speechPart, keyboardLogic, "8", "8");
            AddAlphaCharacterEvent(speechPart, keyboardLogic, "88", "t");
            AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUS88", "T");

            AddAlphaCharacterEvent(speechPart, keyboardLogic, "888", "u");
            AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUS888", "U");

            AddAlphaCharacterEvent(speechPart, keyboardLogic, "8888", "v");
            AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUS8888", "V");

            AddAlphaCharacterEvent(speechPart, keyboardLogic, "9", "9");
            AddAlphaCharacterEvent(speechPart, keyboardLogic, "99", "w");
            AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUS99", "W");

            AddAlphaCharacterEvent(speechPart, keyboardLogic, "999", "x");
            AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUS999", "X");

            AddAlphaCharacterEvent(speechPart, keyboardLogic, "9999", "y");
            AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUS9999", "Y");

            AddAlphaCharacterEvent(speechPart, keyboardLogic, "99999", "z");
            AddAlphaCharacterEvent(speechPart, keyboardLogic, "PLUS99999", "Z");

        }

        /// <summary>
        /// Creates the single keyboard speech part and gives it a Refresh delegate that rebuilds
        /// all of its events and texts from the current logic state. The part is only added to the
        /// control here; nothing is built until Refresh is called.
        /// </summary>
        private static void AddSpeechPartKeyboard(ISpeechControl speechControl, Brarito.Rental.UI.ControllersLogic.KeyboardLogic model)
        {
            // The Name matches TTSConstants.Keyboard, the value the control-key events carry.
            ISpeechPart speechPart = new SpeechPart
                                        {
                                            Sequence = 1,
                                            Name = "Keyboard",
                                            StartPause = 500
                                        };
            // Captures model, so every refresh reads the logic's current mode, instructions flag,
            // error and text.
            speechPart.Refresh = () =>
                {
                    // Called before events and texts are added again, so each refresh starts from
                    // an empty part instead of piling up events from earlier refreshes.
                    speechPart.Clear();
                    // With a null model the part stays empty and the idle timer is not restarted.
                    if (model != null)
                    {
                        Brarito.Rental.UI.ControllersLogic.KeyboardLogic keyboardLogic = model;

						AddStandardKeyPress(speechPart, keyboardLogic);

						// With instructions on, the full spoken help is built; with them off, only
						// the saved prompt is spoken, once.
						if (keyboardLogic.Instructions)
                        {
                            const string none = "";
                            string title;
                            string main;
                            string extra;
                            // Mode-specific heading, main line and extra note.
                            // ReminderEmailAddress and any unlisted mode share the default texts.
                            // MergedEmailAndPassword has an empty title, so its title is skipped
                            // below.
                            switch (keyboardLogic.KeyboardMode)
                            {
                                case KeyboardMode.PromoCode:
                                    title = "PROMO CODE";
                                    main = "Please enter your promo code.";
                                    extra = none;
                                    break;
                                case KeyboardMode.EmailAddress:
                                    title = "EMAIL ADDRESS";
                                    main = "Please enter your email address if you'd like to receive receipts and promotions.";
                                    extra = none;
                                    break;
                                case KeyboardMode.MergedEmailAndPassword:
                                    title = "";
                                    main = "Sign in to something awesome.";
                                    extra = none;
                                    break;
                                case KeyboardMode.PerksSignUp:
                                    title = "Sign up for Brarito Perks";
                                    main = "Please enter the email address you would like to use for Brarito Perks";
                                    extra = "Don't worry, we'll never share your info - it's safe with us";
                                    break;
                                case KeyboardMode.ReminderEmailAddress:
                                default:
                                    title = "EMAIL ADDRESS";
                                    main = "What email address would you like your reminder sent to? If you ask for other reminders during this visit, we'll send them here too.";
                                    extra = "Brarito will never sell your email address to any third parties. We promise.";
                                    break;
                            }
                            // A non-empty error from the logic is spoken after the main line and
                            // before the key help.
                            string err = keyboardLogic.Model.KeyboardError;
                            if (!string.IsNullOrEmpty(title))
                            {
                                speechPart.Texts.Add(new TextPart { Text = title });
                            }
                            if (!string.IsNullOrEmpty(main))
                            {
                                speechPart.Texts.Add(new TextPart { Text = main });
                            }
                            if (!string.IsNullOrEmpty(err))
                            {
                                speechPart.Texts.Add(new TextPart { Text = string.Format("Whoops, there was an error: {0}", err) });
                            }
                            // The ENTER and TAB hints are always spoken, before the optional extra
                            // note.
                            speechPart.Texts.Add(new TextPart { Text = "Once you are done, press the ENTER key." });
                            speechPart.Texts.Add(new TextPart { Text = "Anytime if you want to skip through the instructions, press the tab key." });
                            
                            if (!string.IsNullOrEmpty(extra))
                            {
                                speechPart.Texts.Add(new TextPart { Text = extra });
                            }

                            // The spoken key help follows the registrations in
                            // AddStandardKeyPress, such as "22" for lowercase a and "PLUS22" for
                            // capital A.
                            speechPart.Texts.Add(new TextPart { Text = "Pressing the number 2 twice, will give you lower case A" });
                            speechPart.Texts.Add(new TextPart { Text = "Pressing PLUS, 2, 2, will give you a capital A" });
                            speechPart.Texts.Add(new TextPart { Text = "For the Space character, press the 0 key 2 times." });
                            // Help for @, dot, underscore and clear is spoken only in modes where
                            // those keys are registered.
                            if (keyboardLogic.KeyboardMode != KeyboardMode.PromoCode)
                            {
                                speechPart.Texts.Add(new TextPart { Text = "For the at sign character, press the PLUS key." });
                                speechPart.Texts.Add(new TextPart { Text = "For the dot character, press PLUS twice." });
                                speechPart.Texts.Add(new TextPart { Text = "For the underscore character, press the PLUS twice, then 0." });
                                speechPart.Texts.Add(new TextPart { Text = string.Format("Pressing clear, clears the {0} field entirely.", keyboardLogic.Model.TitleText) });
                            }

                            speechPart.Texts.Add(new TextPart { Text = "For the hyphen character, press PLUS twice, then MINUS." });
                            speechPart.Texts.Add(new TextPart { Text = "The minus key acts as the backspace key and removes the preceding key entry." });
                            speechPart.Texts.Add(new TextPart { Text = "To hear the entered text, press PLUS eight." });
                            speechPart.Texts.Add(new TextPart { Text = "To hear the entered characters, press PLUS nine." });
                            // Domain shortcut help matches PLUS0 to PLUS4, which are registered
                            // only outside promo-code mode.
                            if (keyboardLogic.KeyboardMode != KeyboardMode.PromoCode)
                            {
                                speechPart.Texts.Add(new TextPart { Text = "When entering your email address you may add a common domain to your email name quickly." });
                                speechPart.Texts.Add(new TextPart { Text = "To add the domain @YAHOO.COM to the entered text, press PLUS zero." });
                                speechPart.Texts.Add(new TextPart { Text = "To add the domain @GMAIL.COM to the entered text, press PLUS one." });
                                speechPart.Texts.Add(new TextPart { Text = "To add the domain @HOTMAIL.COM to the entered text, press PLUS two." });
                                speechPart.Texts.Add(new TextPart { Text = "To add the domain @AOL.COM to the entered text, press PLUS three." });
                                speechPart.Texts.Add(new TextPart { Text = "To add the domain dot COM to the entered text, press PLUS four." });
                            }

                            // Help for MAIL/CODE and the password symbols is spoken only in merged
                            // mode, the only mode where those keys exist.
                            if (keyboardLogic.KeyboardMode == KeyboardMode.MergedEmailAndPassword)
                            {
                                speechPart.Texts.Add(new TextPart { Text = "To enter your email address, press PLUS five." });
                                speechPart.Texts.Add(new TextPart { Text = "To enter your password, press PLUS six." });
                                speechPart.Texts.Add(new TextPart { Text = "When entering your password, the following special characters are avalible." });
                                speechPart.Texts.Add(new TextPart { Text = "For the exclamation mark character, PLUS twice, then 1" });
                                speechPart.Texts.Add(new TextPart { Text = "For the tilde sign character, PLUS twice, then 2" });
                                speechPart.Texts.Add(new TextPart { Text = "For the pound sign character, PLUS twice, then 3" });
                                speechPart.Texts.Add(new TextPart { Text = "For the dollar sign character, PLUS twice, then 4" });
                                speechPart.Texts.Add(new TextPart { Text = "For the percent sign character, PLUS twice, then 5" });
                                speechPart.Texts.Add(new TextPart { Text = "For the caret character, PLUS twice, then 6" });
                                speechPart.Texts.Add(new TextPart { Text = "For the ampersand character, PLUS twice, then 7" });
                                speechPart.Texts.Add(new TextPart { Text = "For the asterisk character, PLUS twice, then 8" });
                                speechPart.Texts.Add(new TextPart { Text = "For the left parenthesis character, PLUS twice, then 9" });
                                speechPart.Texts.Add(new TextPart { Text = "For the right parenthesis character, PLUS twice, then 10" });
                                speechPart.Texts.Add(new TextPart { Text = "For the equal sign character, PLUS twice, then 11" });
                                speechPart.Texts.Add(new TextPart { Text = "For the open bracket character, PLUS twice, then 12" });
                                speechPart.Texts.Add(new TextPart { Text = "For the close bracket character, PLUS twice, then 13" });
                                speechPart.Texts.Add(new TextPart { Text = "For the open brace character, PLUS twice, then 14" });
                                speechPart.Texts.Add(new TextPart { Text = "For the close brace character, PLUS twice, then 15" });
                                speechPart.Texts.Add(new TextPart { Text = "For the pipe sign character, PLUS twice, then 16" });
                                speechPart.Texts.Add(new TextPart { Text = "For the backslash character, PLUS twice, then 17" });
                                speechPart.Texts.Add(new TextPart { Text = "For the forward slash character, PLUS twice, then 18" });
                                speechPart.Texts.Add(new TextPart { Text = "For the semicolon sign character, PLUS twice, then 19" });
                                speechPart.Texts.Add(new TextPart { Text = "For the colon sign character, PLUS twice, then 20" });
                                speechPart.Texts.Add(new TextPart { Text = "For the single quote mark character, PLUS twice, then 21" });
                                speechPart.Texts.Add(new TextPart { Text = "For the double quote mark character, PLUS twice, then 22" });
                                speechPart.Texts.Add(new TextPart { Text = "For the comma character, PLUS twice, then 23" });
                                speechPart.Texts.Add(new TextPart { Text = "For the less-than sign character, PLUS twice, then 24" });
                                speechPart.Texts.Add(new TextPart { Text = "For the greater-than sign character, PLUS twice, then 25" });
                                speechPart.Texts.Add(new TextPart { Text = "For the question mark character, PLUS twice, then 26" });
                                speechPart.Texts.Add(new TextPart { Text = "For the acute sign character, PLUS twice, then 27" });
                            }
                        }
                        else
                        {
                            // Restore the prompt if it was communicated that the instructions would be off.
                            if (!string.IsNullOrEmpty(Prompt))
                            {
                                speechPart.Texts.Add(new TextPart { Text = "You have turned instructions off." });
                                speechPart.Texts.Add(new TextPart { Text = Prompt });
                                // Clearing Prompt means the "instructions off" message and the
                                // prompt are spoken once per TAB press, not on every later
                                // refresh.
                                Prompt = null;
                            }
                        }

                        // Restarts the idle timer after each rebuild that had a model. It was
                        // stopped in AddSpeechParts while the part was being set up.
                        StartIdleTimer();
                    }
                };
            // The part is added after Refresh is assigned, so the control can call Refresh to fill
            // it.
            speechControl.SpeechParts.Add(speechPart);
        }
    }
}
