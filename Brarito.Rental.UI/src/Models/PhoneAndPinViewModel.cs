using System;
using System.Linq;
using System.Windows;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.UI.Views;
using Resources = Brarito.Rental.UI.Properties.Resources;

namespace Brarito.Rental.UI.Models
{
    /// <summary>
    /// The phone and PIN sign-in (and sign-up) view: the phone, PIN and PIN confirmation typed on
    /// the keypad, the field the keys go to, the texts and the buttons. A PIN field holds the
    /// default PIN text until digits are typed; the view shows typed PINs masked once
    /// ObfuscatePins is called.
    /// </summary>
    public class PhoneAndPinViewModel : ObservableModel
    {
        /// <summary>
        /// Names the field that the keypad's digits go to; the same value is passed with
        /// OnDisplayClicked.
        /// </summary>
        public enum DisplayType
        {
            Phone,
            Pin,
            PinConfirm
        }

        public enum LabelControlState
        {
            Normal,
            Error
        }

        public event Action<DisplayType> OnDisplayClicked;
        public event Action OnSignInButtonClicked;
        public event Action OnStartButtonClicked;
        public event Action OnTermsButtonClicked;

        private string m_phoneDisplayText = string.Empty;
        /// <summary>
        /// The PIN fields start at the default text, not empty. Shown compares against this exact
        /// text so that it is never masked.
        /// </summary>
        private string m_pinDisplayText = Resources.phone_and_pin_default_pin_display;
        private string m_pinConfirmDisplayText = Resources.phone_and_pin_default_pin_display;
        private DisplayType m_displayTypeFocus;
        private bool m_pinsObfuscated;
        private bool m_isSignInButtonEnabled;
        /// <summary>
        /// The start button begins enabled while the sign-in button begins disabled.
        /// </summary>
        private bool m_isStartButtonEnabled = true;
        private string m_errorMessageText;
        private string m_mobilePhoneErrorMessageText;
        private LabelControlState m_confirmPinButtonState;
        /// <summary>
        /// Starts hidden, so SignUpForTextClub begins false.
        /// </summary>
        private Visibility m_checkMarkVisibility = Visibility.Hidden;

        public PhoneAndPinInfo PhoneAndPinInfo { get; set; }
        public KeypadModel KeypadModel { get; set; }
        public int PhoneRequiredLength { get; set; }
        public int PinRequiredLength { get; set; }
        public string HeaderLabelText { get; set; }
        public string SubHeadLabelText { get; set; }
        public string PhoneLabelText { get; set; }
        public string PinLabelText { get; set; }
        public string PinConfirmLabelText { get; set; }
        public Visibility PinConfirmVisibility { get; set; } = Visibility.Collapsed;
        public string SignInButtonText { get; set; }
        public string StartButtonText { get; set; }
        public string TermsTitleText { get; set; }
        public string TermsText { get; set; }
        public string TermsButtonText { get; set; }
        public Visibility TermsBarVisibility { get; set; } = Visibility.Collapsed;
        public string TextClubText { get; set; }
        public Visibility TextClubOptionVisibility { get; set; } = Visibility.Collapsed;
        public DynamicRoutedCommand CheckMarkCommand { get; set; }
        public Func<ISpeechControl> OnGetSpeechControl { get; set; }

        public string PhoneDisplayText { get => m_phoneDisplayText; set => Set(ref m_phoneDisplayText, value); }
        public DisplayType DisplayTypeFocus { get => m_displayTypeFocus; set => Set(ref m_displayTypeFocus, value); }
        public bool IsSignInButtonEnabled { get => m_isSignInButtonEnabled; set => Set(ref m_isSignInButtonEnabled, value); }
        public bool IsStartButtonEnabled { get => m_isStartButtonEnabled; set => Set(ref m_isStartButtonEnabled, value); }
        public string ErrorMessageText { get => m_errorMessageText; set => Set(ref m_errorMessageText, value); }
        public string MobilePhoneErrorMessageText { get => m_mobilePhoneErrorMessageText; set => Set(ref m_mobilePhoneErrorMessageText, value); }
        public LabelControlState ConfirmPinButtonState { get => m_confirmPinButtonState; set => Set(ref m_confirmPinButtonState, value); }

        public Visibility CheckMarkVisibility
        {
            get { return m_checkMarkVisibility; }
            set
            {
                Set(ref m_checkMarkVisibility, value);
                // SignUpForTextClub has no backing field, so it must be announced here, or a bound
                // view would keep the old opt-in state.
                OnPropertyChanged(nameof(SignUpForTextClub));
            }
        }

        /// <summary>
        /// The text club opt-in follows the check mark.
        /// </summary>
        public bool SignUpForTextClub => CheckMarkVisibility == Visibility.Visible;

        public string PinDisplayText
        {
            get { return m_pinDisplayText; }
            set
            {
                Set(ref m_pinDisplayText, value);
                // PinShownText derives from this text, so it is announced with it.
                OnPropertyChanged(nameof(PinShownText));
            }
        }

        public string PinConfirmDisplayText
        {
            get { return m_pinConfirmDisplayText; }
            set
            {
                Set(ref m_pinConfirmDisplayText, value);
                OnPropertyChanged(nameof(PinConfirmShownText));
            }
        }

        /// <summary>
        /// What the PIN fields show: the digits while typed, a mask once obfuscated, the default
        /// text while empty.
        /// </summary>
        public string PinShownText => Shown(PinDisplayText);
        public string PinConfirmShownText => Shown(PinConfirmDisplayText);

        /// <summary>
        /// These read the raw texts, not the masked ones shown on screen.
        /// </summary>
        public string TTSPhoneDisplayText => Spaced(PhoneDisplayText);
        public string TTSPinDisplayText => Spaced(PinDisplayText);
        public string TTSPinConfirmDisplayText => Spaced(PinConfirmDisplayText);

        /// <summary>
        /// Changes only what the shown texts return; PinDisplayText and PinConfirmDisplayText still
        /// hold the typed digits.
        /// </summary>
        public void ObfuscatePins()
        {
            m_pinsObfuscated = true;
            OnPropertyChanged(nameof(PinShownText));
            OnPropertyChanged(nameof(PinConfirmShownText));
        }

        /// <summary>
        /// Empties the phone and PIN fields and puts the keys back on the phone.
        /// </summary>
        public void SetDefaultDisplays()
        {
            // The flag is cleared before the PIN setters run, so the notifications they raise
            // already report unmasked text.
            m_pinsObfuscated = false;
            PhoneDisplayText = string.Empty;
            PinDisplayText = Resources.phone_and_pin_default_pin_display;
            PinConfirmDisplayText = Resources.phone_and_pin_default_pin_display;
            // Focus returns to the phone field after the fields are reset.
            DisplayTypeFocus = DisplayType.Phone;
        }

        /// <summary>
        /// Only relays the tapped field; it does not change DisplayTypeFocus itself.
        /// </summary>
        public void ProcessOnDisplayClicked(DisplayType displayType)
        {
            OnDisplayClicked?.Invoke(displayType);
        }

        public void ProcessOnSignInButtonClicked()
        {
            OnSignInButtonClicked?.Invoke();
        }

        public void ProcessOnStartButtonClicked()
        {
            OnStartButtonClicked?.Invoke();
        }

        public void ProcessOnTermsButtonClicked()
        {
            OnTermsButtonClicked?.Invoke();
        }

        private string Shown(string pin)
        {
            return m_pinsObfuscated && pin != Resources.phone_and_pin_default_pin_display ? new string('*', pin?.Length ?? 0) : pin;
        }

        private static string Spaced(string digits)
        {
            // Example: "555" becomes "5 5 5", and null or empty input gives an empty string.
            return string.Join(" ", (digits ?? string.Empty).ToCharArray().Select(c => c.ToString()));
        }
    }
}
