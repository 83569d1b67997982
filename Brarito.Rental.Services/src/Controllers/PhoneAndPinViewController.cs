/*
 * Runs the phone-number and PIN entry screen for both sign-in and sign-up.
 * ConfigurePhoneAndPinView either rebinds a view model already stored on the PhoneAndPinInfo or
 * builds a new one. It wires keypad and button events and sets the model as the DataContext of the
 * view user control. Most handlers do not capture the model: they fetch it again from that
 * DataContext through GetPhoneAndPinViewModel, so they act on whatever model is bound at the time.
 * Keypad input edits the field that has focus, and each edit recomputes whether the sign-in button
 * is enabled. LeavePhoneAndPinView stops the idle timer and copies the bound model back onto the
 * info, so the next configure call reuses it.
 */
using System;
using System.Security;
using System.Windows;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.Model.Personalization;
using Brarito.Rental.Services.Controllers.TextToSpeech;
using Brarito.Rental.UI;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.MVVM;
using Brarito.Rental.UI.Properties;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.Services.Controllers
{
	/// <summary>
	/// Every member is static. The only state lives in the DataContext of the view user control and
	/// in the PhoneAndPinInfo passed in.
	/// </summary>
	public class PhoneAndPinViewController : BaseViewController
	{
	    /// <summary>
	    /// The name the view is shown by.
	    /// </summary>
	    public const string ViewName = "phone_and_pin_view";

		/// <summary>
		/// The view's mode comes from IsSignUp. If GetViewUserControl returns null, nothing is
		/// built or bound, and the idle timer may still have been started.
		/// </summary>
		public static void ConfigurePhoneAndPinView(PhoneAndPinInfo phoneAndPinInfo)
		{
			OrchestrationService.SetCurrentUICulture();
			if (!phoneAndPinInfo.IsSignUp)
			{
				// Only sign-in mode starts the idle timer here; sign-up skips it.
				StartIdleTimer();
			}

			FrameworkElement viewUserControl = GetViewUserControl();
			if (viewUserControl != null)
			{
				if (phoneAndPinInfo.PhoneAndPinViewModel != null)
				{
					// A reused model keeps its typed values and the handlers attached when it was
					// first built. Only the start button is re-enabled before rebinding, and
					// returning skips the rest of the setup.
					phoneAndPinInfo.PhoneAndPinViewModel.IsStartButtonEnabled = true;
					viewUserControl.DataContext = phoneAndPinInfo.PhoneAndPinViewModel;
					return;
				}

				var phoneAndPinViewModel = new PhoneAndPinViewModel();

				phoneAndPinViewModel.KeypadModel = new KeypadModel
				{
					ClearAllButtonText = Resources.keypad_clear_all_button_text,
					BackButtonText = Resources.keypad_back_button_text
				};

				// The keypad handlers are static and locate the model through the DataContext
				// instead of closing over this instance.
				phoneAndPinViewModel.KeypadModel.OnNumberButtonClicked += KeypadModel_OnNumberButtonClicked;

				phoneAndPinViewModel.KeypadModel.OnClearAllButtonClicked += KeypadModel_OnClearAllButtonClicked;

				phoneAndPinViewModel.KeypadModel.OnBackButtonClicked += KeypadModel_OnBackButtonClicked;

				phoneAndPinViewModel.PhoneAndPinInfo = phoneAndPinInfo;
				// These lengths cap input in the number handler and feed the sign-in enable rule:
				// 10 phone digits and 4 PIN digits.
				phoneAndPinViewModel.PhoneRequiredLength = 10;
				phoneAndPinViewModel.PinRequiredLength = 4;
				// This call runs before the prefill below, so a non-empty MobilePhoneNumber from
				// the info overrides the default phone display.
				phoneAndPinViewModel.SetDefaultDisplays();

				phoneAndPinViewModel.PhoneLabelText = Resources.phone_and_pin_phone_label_text;
				phoneAndPinViewModel.PinLabelText = Resources.phone_and_pin_pin_label_text;
				phoneAndPinViewModel.PinConfirmLabelText = Resources.phone_and_pin_confirm_pin_label_text;
				phoneAndPinViewModel.ErrorMessageText = string.Empty;
				phoneAndPinViewModel.MobilePhoneErrorMessageText = string.Empty;
				if (!string.IsNullOrEmpty(phoneAndPinInfo.MobilePhoneNumber))
				{
					phoneAndPinViewModel.PhoneDisplayText = phoneAndPinInfo.MobilePhoneNumber;
				}

				if (phoneAndPinInfo.IsSignUp)
				{
					phoneAndPinViewModel.HeaderLabelText = Resources.phone_and_pin_sign_up_header_text;
					phoneAndPinViewModel.SubHeadLabelText = phoneAndPinInfo.SignUpFlowContext == SignUpFlowContext.BraritoPlusPinUpdate
						? Resources.phone_and_pin_sign_up_brarito_plus_sub_header_text
						: Resources.phone_and_pin_sign_up_sub_header_text;
					// In sign-up the start button acts as back or cancel, in upper case. It is
					// wired to OnMaybeLaterButtonClicked, which runs ContinueAction without
					// navigating back itself.
					phoneAndPinViewModel.StartButtonText = (phoneAndPinInfo.SignInCancelButtonType == SignInCancelButtonTypes.Cancel ? Resources.cancel_button : Resources.phone_and_pin_sign_up_back_button_text).ToUpper();
					phoneAndPinViewModel.SignInButtonText = Resources.phone_and_pin_sign_up_button_text.ToUpper();
					// TermsText is null when the text club option is hidden.
					phoneAndPinViewModel.TermsText = phoneAndPinInfo.ShowTextClubOption ? Resources.phone_and_pin_terms_text : null;
					phoneAndPinViewModel.TermsButtonText = Resources.terms_link_text;
					phoneAndPinViewModel.TermsBarVisibility = Visibility.Visible;
					phoneAndPinViewModel.PinConfirmVisibility = Visibility.Visible;
					phoneAndPinViewModel.TextClubOptionVisibility = phoneAndPinInfo.ShowTextClubOption ? Visibility.Visible : Visibility.Collapsed;
					phoneAndPinViewModel.TextClubText = Resources.text_club_option_text;
					// Hidden, unlike Collapsed, keeps the check mark's layout space. The mark
					// starts visible only when the option is offered.
					phoneAndPinViewModel.CheckMarkVisibility = phoneAndPinInfo.ShowTextClubOption ? Visibility.Visible : Visibility.Hidden;
					phoneAndPinViewModel.OnStartButtonClicked += OnMaybeLaterButtonClicked;
					phoneAndPinViewModel.OnSignInButtonClicked += OnSignUpButtonClicked;
					// This lambda captures this specific model instance, unlike the keypad
					// handlers.
					phoneAndPinViewModel.CheckMarkCommand = DynamicRouting.RegisterRoutedCommand(
						new DynamicRoutedCommand(),
						() => CheckMarkCommand_Execute(phoneAndPinViewModel));
					phoneAndPinViewModel.MobilePhoneErrorMessageText = string.Empty;
				}
				else
				{
					phoneAndPinViewModel.HeaderLabelText = Resources.phone_and_pin_header_text;
					phoneAndPinViewModel.SubHeadLabelText = Resources.phone_and_pin_sub_header_text;
					phoneAndPinViewModel.StartButtonText = (phoneAndPinInfo.SignInCancelButtonType == SignInCancelButtonTypes.Cancel ? Resources.cancel_button : Resources.phone_and_pin_start_button_text);
					phoneAndPinViewModel.SignInButtonText = Resources.phone_and_pin_sign_in_button_text;
					// In sign-in mode the start button navigates back before continuing, and the
					// sign-in button submits with the text club flag set to false.
					phoneAndPinViewModel.OnStartButtonClicked += PhoneAndPinViewModel_OnStartButtonClicked;
					phoneAndPinViewModel.OnSignInButtonClicked += PhoneAndPinViewModel_OnSignInButtonClicked;
				}

				phoneAndPinViewModel.OnDisplayClicked += PhoneAndPinViewModel_OnDisplayClicked;

				// The idle timer name is captured from the info given at configuration time.
				phoneAndPinViewModel.OnTermsButtonClicked += delegate
				{
					PhoneAndPinViewModel_OnTermsButtonClicked(phoneAndPinInfo.IdleTimerName);
				};

				ConfigureTTS(phoneAndPinViewModel);
				// Storing the model on the info lets a later configure call take the reuse path.
				phoneAndPinInfo.PhoneAndPinViewModel = phoneAndPinViewModel;
				viewUserControl.DataContext = phoneAndPinViewModel;
			}
		}

		/// <summary>
		/// Flips the check mark between Visible and Hidden, then records the model's
		/// SignUpForTextClub value as it reads after the flip.
		/// </summary>
		private static void CheckMarkCommand_Execute(PhoneAndPinViewModel phoneAndPinViewModel)
		{
			ProcessWPFHit();
			if (phoneAndPinViewModel != null)
			{
				phoneAndPinViewModel.CheckMarkVisibility = phoneAndPinViewModel.CheckMarkVisibility == Visibility.Visible ? Visibility.Hidden : Visibility.Visible;
				AnalyticsService?.AddCheckBoxEvent("PhoneAndPinTextClubOptin", phoneAndPinViewModel.SignUpForTextClub);
			}
		}
		
		/// <summary>
		/// Stops the idle timer even in sign-up mode. It writes the currently bound model, or null
		/// if the control is missing, back onto the info, and null makes the next configure call
		/// build a fresh model.
		/// </summary>
		public static void LeavePhoneAndPinView(PhoneAndPinInfo phoneAndPinInfo)
		{
			StopIdleTimer();
			phoneAndPinInfo.PhoneAndPinViewModel = GetPhoneAndPinViewModel();
		}

		/// <summary>
		/// Returns null when the control is missing or its DataContext is not a
		/// PhoneAndPinViewModel.
		/// </summary>
		private static PhoneAndPinViewModel GetPhoneAndPinViewModel()
		{
			FrameworkElement viewUserControl = GetViewUserControl();
			if (viewUserControl != null)
			{
				return viewUserControl.DataContext as PhoneAndPinViewModel;
			}

			return null;
		}

		/// <summary>
		/// Sets OnGetSpeechControl only when the service is registered and enabled; otherwise the
		/// model is left unchanged. The speech control receives the lookup method itself, so it
		/// reads the currently bound model whenever it needs it.
		/// </summary>
		private static void ConfigureTTS(PhoneAndPinViewModel phoneAndPinViewModel)
		{
            var textToSpeechService = ServiceLocator.Instance.GetService<ITextToSpeechService>();

            if (textToSpeechService != null && textToSpeechService.TTSEnabled)
            {
                phoneAndPinViewModel.OnGetSpeechControl = delegate
				{
					return PhoneAndPinViewTextToSpeech.GetSpeechControl(GetPhoneAndPinViewModel);
				};
			}
		}

		/// <summary>
		/// Appends a digit to the focused field until it reaches its required length; further
		/// digits are ignored. Errors are cleared first. Example: phone "123456789" plus "0"
		/// reaches 10 characters, so focus moves to the PIN. The PIN does not move on to the
		/// confirm field by itself.
		/// </summary>
		private static void KeypadModel_OnNumberButtonClicked(string key)
		{
			ProcessWPFHit();
			PhoneAndPinViewModel phoneAndPinViewModel = GetPhoneAndPinViewModel();
			if (phoneAndPinViewModel != null && key != null)
			{
				phoneAndPinViewModel.ErrorMessageText = string.Empty;
				phoneAndPinViewModel.MobilePhoneErrorMessageText = string.Empty;

				if (phoneAndPinViewModel.DisplayTypeFocus == PhoneAndPinViewModel.DisplayType.Phone)
				{
					// Turns a null phone text into an empty string so that the Length checks below
					// do not fail.
					if (string.IsNullOrEmpty(phoneAndPinViewModel.PhoneDisplayText))
					{
						phoneAndPinViewModel.PhoneDisplayText = string.Empty;
						UpdateIsSignInButtonEnabled();
					}

					if (phoneAndPinViewModel.PhoneDisplayText.Length < phoneAndPinViewModel.PhoneRequiredLength)
					{
						phoneAndPinViewModel.PhoneDisplayText += key;
						UpdateIsSignInButtonEnabled();
					}

					// This runs after the append, so it also fires when a key is pressed on an
					// already full phone number, moving focus to the PIN again.
					if (phoneAndPinViewModel.PhoneDisplayText.Length == phoneAndPinViewModel.PhoneRequiredLength)
					{
						PhoneAndPinViewModel_OnDisplayClicked(PhoneAndPinViewModel.DisplayType.Pin);
					}
				}
				else if (phoneAndPinViewModel.DisplayTypeFocus == PhoneAndPinViewModel.DisplayType.Pin)
				{
					// The default PIN display text is replaced by an empty string before the first
					// digit is appended.
					if (phoneAndPinViewModel.PinDisplayText == Resources.phone_and_pin_default_pin_display)
					{
						phoneAndPinViewModel.PinDisplayText = string.Empty;
						UpdateIsSignInButtonEnabled();
					}

					if (phoneAndPinViewModel.PinDisplayText.Length < phoneAndPinViewModel.PinRequiredLength)
					{
						phoneAndPinViewModel.PinDisplayText += key;
						UpdateIsSignInButtonEnabled();
					}

				}
				else if (phoneAndPinViewModel.DisplayTypeFocus == PhoneAndPinViewModel.DisplayType.PinConfirm)
				{
					if (phoneAndPinViewModel.PinConfirmDisplayText == Resources.phone_and_pin_default_pin_display)
					{
						phoneAndPinViewModel.PinConfirmDisplayText = string.Empty;
						UpdateIsSignInButtonEnabled();
					}

					if (phoneAndPinViewModel.PinConfirmDisplayText.Length < phoneAndPinViewModel.PinRequiredLength)
					{
						phoneAndPinViewModel.PinConfirmDisplayText += key;
						UpdateIsSignInButtonEnabled();
					}
				}
			}
		}

		/// <summary>
		/// Clears errors. The focused phone field becomes empty, and a focused PIN or confirm field
		/// goes back to the default PIN display text.
		/// </summary>
		private static void KeypadModel_OnClearAllButtonClicked()
		{
			ProcessWPFHit();
			PhoneAndPinViewModel phoneAndPinViewModel = GetPhoneAndPinViewModel();
			if (phoneAndPinViewModel != null)
			{
				phoneAndPinViewModel.ErrorMessageText = string.Empty;
				phoneAndPinViewModel.MobilePhoneErrorMessageText = string.Empty;

				if (phoneAndPinViewModel.DisplayTypeFocus == PhoneAndPinViewModel.DisplayType.Phone)
				{
					phoneAndPinViewModel.PhoneDisplayText = string.Empty;
					UpdateIsSignInButtonEnabled();
				}
				else if (phoneAndPinViewModel.DisplayTypeFocus == PhoneAndPinViewModel.DisplayType.Pin)
				{
					phoneAndPinViewModel.PinDisplayText = Resources.phone_and_pin_default_pin_display;
					UpdateIsSignInButtonEnabled();
				}
				else if (phoneAndPinViewModel.DisplayTypeFocus == PhoneAndPinViewModel.DisplayType.PinConfirm)
				{
					phoneAndPinViewModel.PinConfirmDisplayText = Resources.phone_and_pin_default_pin_display;
					UpdateIsSignInButtonEnabled();
				}
			}
		}

		/// <summary>
		/// Removes the last character of the focused field. The default PIN display text is never
		/// trimmed. A PIN field that becomes empty goes back to the default display text, so the
		/// PIN fields are never left empty, while the phone field may be.
		/// </summary>
		private static void KeypadModel_OnBackButtonClicked()
		{
			ProcessWPFHit();
			PhoneAndPinViewModel phoneAndPinViewModel = GetPhoneAndPinViewModel();
			if (phoneAndPinViewModel != null)
			{
				phoneAndPinViewModel.ErrorMessageText = string.Empty;
				phoneAndPinViewModel.MobilePhoneErrorMessageText = string.Empty;

				if (phoneAndPinViewModel.DisplayTypeFocus == PhoneAndPinViewModel.DisplayType.Phone)
				{
					if (phoneAndPinViewModel.PhoneDisplayText.Length > 0)
					{
						phoneAndPinViewModel.PhoneDisplayText = phoneAndPinViewModel.PhoneDisplayText.Remove(phoneAndPinViewModel.PhoneDisplayText.Length - 1);
						UpdateIsSignInButtonEnabled();
					}

					if (phoneAndPinViewModel.PhoneDisplayText == string.Empty)
					{
						UpdateIsSignInButtonEnabled();
					}
				}
				else if (phoneAndPinViewModel.DisplayTypeFocus == PhoneAndPinViewModel.DisplayType.Pin)
				{
					if (phoneAndPinViewModel.PinDisplayText != Resources.phone_and_pin_default_pin_display)
					{
						if (phoneAndPinViewModel.PinDisplayText.Length > 0)
						{
							phoneAndPinViewModel.PinDisplayText = phoneAndPinViewModel.PinDisplayText.Remove(phoneAndPinViewModel.PinDisplayText.Length - 1);
							UpdateIsSignInButtonEnabled();
						}
					}

					if (phoneAndPinViewModel.PinDisplayText == string.Empty)
					{
						phoneAndPinViewModel.PinDisplayText = Resources.phone_and_pin_default_pin_display;
						UpdateIsSignInButtonEnabled();
					}
				}
				else if (phoneAndPinViewModel.DisplayTypeFocus == PhoneAndPinViewModel.DisplayType.PinConfirm)
				{
					if (phoneAndPinViewModel.PinConfirmDisplayText != Resources.phone_and_pin_default_pin_display)
					{
						if (phoneAndPinViewModel.PinConfirmDisplayText.Length > 0)
						{
							phoneAndPinViewModel.PinConfirmDisplayText = phoneAndPinViewModel.PinConfirmDisplayText.Remove(phoneAndPinViewModel.PinConfirmDisplayText.Length - 1);
							UpdateIsSignInButtonEnabled();
						}
					}

					if (phoneAndPinViewModel.PinConfirmDisplayText == string.Empty)
					{
						phoneAndPinViewModel.PinConfirmDisplayText = Resources.phone_and_pin_default_pin_display;
						UpdateIsSignInButtonEnabled();
					}
				}
			}
		}

		/// <summary>
		/// Enabled only when the phone text has exactly PhoneRequiredLength characters and the PIN
		/// has exactly PinRequiredLength characters and is not the default display text. Example: a
		/// 10-character phone with PIN "1234" enables the button, while "123" disables it. In
		/// sign-up the result is then further restricted by the confirm check.
		/// </summary>
		private static void UpdateIsSignInButtonEnabled()
		{
			PhoneAndPinViewModel phoneAndPinViewModel = GetPhoneAndPinViewModel();
			if (phoneAndPinViewModel != null)
			{
				phoneAndPinViewModel.IsSignInButtonEnabled = phoneAndPinViewModel.PhoneDisplayText.Length == phoneAndPinViewModel.PhoneRequiredLength
				                                             && phoneAndPinViewModel.PinDisplayText != Resources.phone_and_pin_default_pin_display
				                                             && phoneAndPinViewModel.PinDisplayText.Length == phoneAndPinViewModel.PinRequiredLength;
				if (phoneAndPinViewModel.PhoneAndPinInfo.IsSignUp)
				{
					UpdatePinConfirmView(phoneAndPinViewModel);
				}
			}
		}
		
		private static void UpdatePinConfirmView(PhoneAndPinViewModel phoneAndPinViewModel)
		{
			// Compares the two display texts directly, so both showing the default PIN display
			// counts as confirmed. Example: PIN "1234" with confirm "12" shows the confirm error
			// and disables the button. This can set ErrorMessageText again right after a keypad
			// handler cleared it.
			bool confirmed = phoneAndPinViewModel.PinConfirmDisplayText == phoneAndPinViewModel.PinDisplayText;
			phoneAndPinViewModel.IsSignInButtonEnabled = phoneAndPinViewModel.IsSignInButtonEnabled && confirmed;
			if (!confirmed)
			{
				phoneAndPinViewModel.ConfirmPinButtonState = PhoneAndPinViewModel.LabelControlState.Error;
				phoneAndPinViewModel.ErrorMessageText = Resources.phone_and_pin_confirm_error_text;
			}
			else
			{
				phoneAndPinViewModel.ConfirmPinButtonState = PhoneAndPinViewModel.LabelControlState.Normal;
				phoneAndPinViewModel.ErrorMessageText = string.Empty;
			}
		}

		/// <summary>
		/// Clears errors and masks the PINs before changing focus. For all three display types it
		/// re-runs the confirm check in sign-up mode. In sign-in mode the confirm field is not
		/// shown, so the confirm check is skipped.
		/// </summary>
		private static void PhoneAndPinViewModel_OnDisplayClicked(PhoneAndPinViewModel.DisplayType displayType)
		{
			ProcessWPFHit();
			PhoneAndPinViewModel phoneAndPinViewModel = GetPhoneAndPinViewModel();
			if (phoneAndPinViewModel != null)
			{
				phoneAndPinViewModel.ErrorMessageText = string.Empty;
				phoneAndPinViewModel.MobilePhoneErrorMessageText = string.Empty;
				phoneAndPinViewModel.ObfuscatePins();
				// The number, clear and back handlers read DisplayTypeFocus to choose the field,
				// so this assignment routes all later keys.
				phoneAndPinViewModel.DisplayTypeFocus = displayType;
				if (phoneAndPinViewModel.PhoneAndPinInfo.IsSignUp && displayType == PhoneAndPinViewModel.DisplayType.Phone)
				{
					UpdatePinConfirmView(phoneAndPinViewModel);
				}
				else if (phoneAndPinViewModel.PhoneAndPinInfo.IsSignUp && displayType == PhoneAndPinViewModel.DisplayType.Pin)
				{
					UpdatePinConfirmView(phoneAndPinViewModel);
				}
				else if (phoneAndPinViewModel.PhoneAndPinInfo.IsSignUp && displayType == PhoneAndPinViewModel.DisplayType.PinConfirm)
				{
					UpdatePinConfirmView(phoneAndPinViewModel);
				}
			}
		}

		/// <summary>
		/// The model is fetched before the back navigation, and ContinueAction runs after it, only
		/// when the model, the info and the action all exist.
		/// </summary>
		private static void PhoneAndPinViewModel_OnStartButtonClicked()
		{
			AnalyticsService?.AddButtonPressEvent("PhoneAndPinStartBrowsing");
			PhoneAndPinViewModel phoneAndPinViewModel = GetPhoneAndPinViewModel();
			OrchestrationService.ViewGoBackSafe("Phone and pin login cancel");
			if (phoneAndPinViewModel != null && phoneAndPinViewModel.PhoneAndPinInfo != null && phoneAndPinViewModel.PhoneAndPinInfo.ContinueAction != null)
			{
				phoneAndPinViewModel.PhoneAndPinInfo.ContinueAction();
			}
		}

		/// <summary>
		/// Passes the phone text as it is and the PIN converted to a SecureString. The text club
		/// flag is always false on this path.
		/// </summary>
		private static void PhoneAndPinViewModel_OnSignInButtonClicked()
		{
			AnalyticsService?.AddButtonPressEvent("PhoneAndPinSignIn");

			PhoneAndPinViewModel phoneAndPinViewModel = GetPhoneAndPinViewModel();
			if (phoneAndPinViewModel != null && phoneAndPinViewModel.PhoneAndPinInfo != null && phoneAndPinViewModel.PhoneAndPinInfo.SignInAction != null)
			{
				phoneAndPinViewModel.PhoneAndPinInfo.SignInAction(phoneAndPinViewModel.PhoneDisplayText, StringToSecureString(phoneAndPinViewModel.PinDisplayText), false);
			}
		}

		/// <summary>
		/// Opens the help FAQ under a fixed key, passing the idle timer name captured when the view
		/// was configured.
		/// </summary>
		private static void PhoneAndPinViewModel_OnTermsButtonClicked(string idleTimerName)
		{
			AnalyticsService?.AddButtonPressEvent("PhoneAndPinTerms");
			HelpViewController.ShowMobileFaqAndPrivacy("perks_terms", idleTimerName);
		}

		/// <summary>
		/// Unlike the sign-in start handler, this does not call ViewGoBackSafe; any navigation is
		/// left to ContinueAction.
		/// </summary>
		private static void OnMaybeLaterButtonClicked()
		{
			AnalyticsService?.AddButtonPressEvent("PhoneAndPinMaybeLater");
			
			PhoneAndPinViewModel phoneAndPinViewModel = GetPhoneAndPinViewModel();
			if (phoneAndPinViewModel != null && phoneAndPinViewModel.PhoneAndPinInfo != null && phoneAndPinViewModel.PhoneAndPinInfo.ContinueAction != null)
			{
				phoneAndPinViewModel.PhoneAndPinInfo.ContinueAction();
			}
		}

		/// <summary>
		/// Uses the same SignInAction as sign-in, but passes the model's text club choice as the
		/// third argument.
		/// </summary>
		private static void OnSignUpButtonClicked()
		{
			AnalyticsService?.AddButtonPressEvent("PhoneAndPinSignUp");

			PhoneAndPinViewModel phoneAndPinViewModel = GetPhoneAndPinViewModel();
			if (phoneAndPinViewModel != null && phoneAndPinViewModel.PhoneAndPinInfo != null && phoneAndPinViewModel.PhoneAndPinInfo.SignInAction != null)
			{
				phoneAndPinViewModel.PhoneAndPinInfo.SignInAction(phoneAndPinViewModel.PhoneDisplayText, StringToSecureString(phoneAndPinViewModel.PinDisplayText), phoneAndPinViewModel.SignUpForTextClub);
			}
		}
	}
}
