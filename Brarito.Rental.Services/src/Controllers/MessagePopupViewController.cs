/*
 * Builds and shows the kiosk's modal message popups, then configures the popup view when it is set
 * up. Almost every public Show method fills a ModalParameters with resource text, button actions,
 * a timeout and analytics tags, and passes it to ShowModal. ShowModal works out the style keys and
 * hands a ShowMessagePopupViewParameter to ShowMessagePopupView, which asks OrchestrationService
 * to show "message_popup_view" and records the actor tag. The vend error is the exception: it
 * builds the parameter itself and goes through ShowCriticalErrorView. ConfigureMessagePopupView
 * turns a parameter into a MessagePopupViewModel on the view's user control. It wires button
 * clicks to analytics and the caller's actions, and sets up text-to-speech and a zero-touch
 * countdown. The hide, stop-timer and leave helpers find that same view through the view service,
 * an actor name or the current view user control.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Cart;
using Brarito.Rental.Model.Kiosk;
using Brarito.Rental.Model.KioskClientService;
using Brarito.Rental.Model.Perks;
using Brarito.Rental.Model.Scripting;
using Brarito.Rental.Model.Transaction;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using Brarito.Rental.UI.Views;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Brarito.Rental.Services.Controllers
{
	/// <summary>
	/// Every member is static, so the class keeps no instance state. It reaches the view,
	/// analytics, timer and speech services through ServiceLocator and the BaseViewController
	/// helpers GetViewUserControl and AnalyticsService.
	/// </summary>
	public class MessagePopupViewController : BaseViewController
	{
		/// <summary>
		/// A short description of one modal, read only by ShowModal. Anything not set in an object
		/// initializer stays null. A null TimeOut later means the medium default, not "no timeout".
		/// </summary>
		private class ModalParameters
		{
			/// <summary>
			/// Read only when ShowModal picks the title style key.
			/// </summary>
			public ModalType ModalType { get; set; }

			/// <summary>
			/// ShowModal passes this on as given. A null, empty or whitespace-only value switches
			/// the title to a no-title style.
			/// </summary>
			public string TitleText { get; set; }

			/// <summary>
			/// A null, empty or whitespace-only value selects "modal_no_message_message_style" in
			/// ShowModal.
			/// </summary>
			public string MessageText { get; set; }

			/// <summary>
			/// Passed through unchanged. ConfigureMessagePopupView collapses button 1 when this is
			/// null or empty.
			/// </summary>
			public string Button1Text { get; set; }

			/// <summary>
			/// Labels button 2. A non-blank value also moves button 1 into the two-button layout.
			/// </summary>
			public string Button2Text { get; set; }

			/// <summary>
			/// Milliseconds, since the countdown divides it by 1000 to get seconds. Null falls back
			/// to the medium default from GetDefaultMessageTimeOut.
			/// </summary>
			public int? TimeOut { get; set; }

			/// <summary>
			/// Runs after the "MessagePopupButton1" button-press event has been added to analytics.
			/// A null action still records the press.
			/// </summary>
			public Action Button1Action { get; set; }

			/// <summary>
			/// Same pattern as Button1Action, for button 2 and the "MessagePopupButton2" event.
			/// </summary>
			public Action Button2Action { get; set; }

			/// <summary>
			/// Becomes the view model's OnTimeOut. Several Show methods pass their continue action
			/// here as well.
			/// </summary>
			public Action TimeOutAction { get; set; }

			/// <summary>
			/// When non-blank, ShowMessagePopupView adds it as the "ShowMessageActorTag" analytics
			/// event property after the view is shown.
			/// </summary>
			public string ActorTag { get; set; }

			/// <summary>
			/// Whether this is null decides the message dock panel style. The control itself goes
			/// to the view model as embedded content.
			/// </summary>
			public UserControl ContentUserControl { get; set; }

			/// <summary>
			/// Handed to the parameter object unchanged and may stay null. Several popups reuse the
			/// same context string.
			/// </summary>
			public List<string> AnalyticsContextList { get; set; }

			/// <summary>
			/// Handed to the parameter object unchanged. Many dialogs set this instead of ActorTag.
			/// </summary>
			public string ViewName { get; set; }

			/// <summary>
			/// The type is the only constructor argument, so every modal has to state its
			/// ModalType. All other values come through the object initializer.
			/// </summary>
			public ModalParameters(ModalType modalType)
			{
				ModalType = modalType;
			}
		}

		/// <summary>
		/// Each Show method picks a value. Some two-button prompts use Informational and the
		/// return-success popup uses Error, so the value does not always match the popup's purpose.
		/// </summary>
		private enum ModalType
		{
			/// <summary>
			/// Renders the same as Dialog.
			/// </summary>
			Informational,
			/// <summary>
			/// Renders the same as Informational.
			/// </summary>
			Dialog,
			/// <summary>
			/// Selects the "error_modal_" title style keys, both with and without a title.
			/// </summary>
			Error
		}

		/// <summary>
		/// Turns the short ModalParameters description into the full ShowMessagePopupViewParameter.
		/// A null modalParameters is tolerated: every field reads as null, the title style becomes
		/// "modal_no_title_title_style" and the default medium timeout is used.
		/// </summary>
		private static void ShowModal(ModalParameters modalParameters)
		{
			// The null-conditional access lets a null modalParameters through. The log then reads
			// "Showing Modal " with nothing after it, and the same holds for a null title.
			LogHelper.Instance.Log("Showing Modal " + modalParameters?.TitleText);
			// The raw title goes on even when blank. Only the style choice treats blank as absent.
			string titleText = modalParameters?.TitleText;
			// Title style depends on two things: whether a title is present and whether the modal
			// is an Error. Error is the only ModalType that changes the rendering here, so
			// Informational and Dialog look the same.
			object titleStyle = ((!string.IsNullOrWhiteSpace(modalParameters?.TitleText)) ? ((modalParameters?.ModalType == ModalType.Error) ? "error_modal_title_title_style" : "modal_title_title_style") : ((modalParameters?.ModalType != ModalType.Error) ? "modal_no_title_title_style" : "error_modal_no_title_title_style"));
			// Like the title, the message text is passed on untouched. Only the style on the next
			// line depends on whether it is blank.
			string messageText = modalParameters?.MessageText;
			// A whitespace-only message counts as no message, so the layout style for a missing
			// message block is used.
			object messageStyle = (string.IsNullOrWhiteSpace(modalParameters?.MessageText) ? "modal_no_message_message_style" : "modal_message_message_style");
			// Can be null, as in the return-success popup. ConfigureMessagePopupView then
			// collapses button 1 whatever style is chosen for it here.
			string button1Text = modalParameters?.Button1Text;
			// The large text style is fixed for every modal built through ShowModal.
			// ModalParameters has no field to change it.
			string button1TextStyle = "button_text_large_style";
			// Button 1 takes the two-button layout only when Button2Text is non-blank. Otherwise
			// it uses the single centered-button style, whatever Button1Text holds.
			object button1Style = ((!string.IsNullOrWhiteSpace(modalParameters?.Button2Text)) ? "modal_two_buttons_button1_style" : "modal_one_button_button1_style");
			string button2Text = modalParameters?.Button2Text;
			// Same fixed text style as button 1.
			string button2TextStyle = "button_text_large_style";
			// Button 2 always gets the two-button style, even when Button2Text is empty. In that
			// case the button is collapsed later, so the style has no visible effect.
			string button2Style = "modal_two_buttons_button2_style";
			// The button grid style is the same for every modal built here.
			string buttonGridStyle = "modal_button_grid_style";
			// Passed as a non-null key. ConfigureMessagePopupView has no fallback for this one, so
			// ShowModal always supplies it.
			string innerGridStyle = "modal_button_inner_grid_style";
			// ConfigureMessagePopupView replaces this null with
			// "message_popup_dialog_floating_button_grid_style" through its null-coalescing
			// fallback.
			string floatingButtonGridStyle = null;
			// The dock panel switches layout when a ContentUserControl, such as a QR code, is
			// embedded below the message.
			object messageDockPanelStyle = ((modalParameters?.ContentUserControl == null) ? "modal_no_content_user_control_message_dock_panel_style" : "modal_content_user_control_message_dock_panel_style");
			// A TimeOut left unset falls back to the medium default (15000 ms fallback). Popups
			// that never set TimeOut therefore still close by themselves.
			int timeout;
			// The null test comes before TimeOut is read, so a null modalParameters is never
			// dereferenced here.
			if (modalParameters == null || !modalParameters.TimeOut.HasValue)
			{
				// ShowAuthErrorMessage leaves TimeOut null and ends up here. It gets the same
				// value ShowInCartCancelWarning asks for explicitly with
				// GetDefaultMessageTimeOut().
				timeout = GetDefaultMessageTimeOut();
			}
			else
			{
				// An explicit value is used as given, with no range check. ShowMessageCartFull
				// supplies the orchestration idle timeout this way. Outside zero-touch mode this
				// number becomes the view model's TimeOut unchanged.
				timeout = modalParameters.TimeOut.Value;
			}
			// "Transparent" and a zero Thickness are passed on purpose. ConfigureMessagePopupView
			// replaces a zero margin with its default 128/96 margin. "Transparent" is non-empty,
			// so it is kept as the border colour. All modals built here are auto-sized.
			ShowMessagePopupView(new ShowMessagePopupViewParameter(titleText, (string)titleStyle, messageText, (string)messageStyle, button1Text, button1TextStyle, (string)button1Style, button2Text, button2TextStyle, button2Style, buttonGridStyle, innerGridStyle, floatingButtonGridStyle, (string)messageDockPanelStyle, timeout, modalParameters?.Button1Action, modalParameters?.Button2Action, modalParameters?.TimeOutAction, modalParameters?.ActorTag, modalParameters?.ContentUserControl, "Transparent", new Thickness(0.0, 0.0, 0.0, 0.0), modalParameters?.AnalyticsContextList, modalParameters?.ViewName, Visibility.Visible, isAutoSized: true));
		}

		/// <summary>
		/// Goes through ShowCriticalErrorView instead of ShowModal and ShowMessagePopupView, so no
		/// ShowMessageActorTag analytics property is added for this popup.
		/// </summary>
		public static void ShowMessagePopupViewVendError(Action timeOutAction, Action continueAction)
		{
			// This log names the popup, not its title, because the ShowModal log is skipped on
			// this path.
			LogHelper.Instance.Log("Showing Vend Error message popup");
			// Button2Text is null, so only the continue button shows, even though two-button
			// styles are supplied for button 2.
			ShowCriticalErrorView(new ShowMessagePopupViewParameter(Resources.vend_error_title, "error_modal_title_title_style", Resources.vend_error_message, "modal_message_message_style", Resources.continue_button, "button_text_large_style", "modal_one_button_button1_style", null, "button_text_large_style", "modal_two_buttons_button2_style", "modal_button_grid_style", "modal_button_inner_grid_style", null, "modal_no_content_user_control_message_dock_panel_style", GetDefaultMessageTimeOut(), continueAction, null, timeOutAction, "ViewVendError", null, "Transparent", new Thickness(0.0, 0.0, 0.0, 0.0), null, null, Visibility.Visible, isAutoSized: true));
		}

		/// <summary>
		/// Two-button prompt. Both keep-browsing resource parts are upper-cased and joined with a
		/// space into one label.
		/// </summary>
		public static void ShowRecommendationOnPickupPrompt(Action timeOutAction, Action pickupAction, Action continueBrowsingAction)
		{
			// The prompt has no MessageText, so the no-message style applies and the title carries
			// the question.
			LogHelper.Instance.Log("Showing Recommendation On Pickup prompt");
			// The non-blank Button2Text gives button 1 "modal_two_buttons_button1_style". Button 1
			// runs pickupAction and button 2 runs continueBrowsingAction.
			ShowModal(new ModalParameters(ModalType.Dialog)
			{
				TitleText = Resources.reco_need_more_time,
				Button1Text = Resources.pickup.ToUpper(),
				Button2Text = string.Format("{0} {1}", Resources.keep_browsing_1.ToUpper(), Resources.keep_browsing_2.ToUpper()),
				TimeOut = GetDefaultMessageTimeOut(),
				Button1Action = pickupAction,
				Button2Action = continueBrowsingAction,
				TimeOutAction = timeOutAction,
				ActorTag = "RecommendationOnPickupPrompt"
			});
		}

		/// <summary>
		/// Informational error with one button. The timeout comes from the "long" setting with a
		/// 30000 ms fallback.
		/// </summary>
		public static void ShowMyPointsError(Action continueAction, Action timeOutAction)
		{
			LogHelper.Instance.Log("Showing My Points Error");
			// Informational with a non-blank title, so the title uses "modal_title_title_style".
			// No Button2Text means button 1 gets the single centred layout.
			ShowModal(new ModalParameters(ModalType.Informational)
			{
				TitleText = Resources.my_points_error_title,
				MessageText = Resources.my_points_error_message,
				Button1Text = Resources.my_points_error_btn_text.ToUpper(),
				TimeOut = GetDefaultMessageTimeOut(30000, "long"),
				Button1Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "MyPointsError"
			});
		}

		/// <summary>
		/// Same shape as the points error above: one upper-cased acknowledge button, the "long"
		/// timeout with a 30000 ms fallback, and its own ActorTag.
		/// </summary>
		public static void ShowNotEnoughPointsError(Action continueAction, Action timeOutAction)
		{
			LogHelper.Instance.Log("Showing Not Enough Points Error");
			ShowModal(new ModalParameters(ModalType.Informational)
			{
				TitleText = Resources.sorry,
				MessageText = Resources.not_enough_points,
				Button1Text = Resources.okay.ToUpper(),
				TimeOut = GetDefaultMessageTimeOut(30000, "long"),
				Button1Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "NotEnoughPointsError"
			});
		}

		/// <summary>
		/// This log uses a format placeholder filled with the header resource, unlike the fixed log
		/// strings in most other methods.
		/// </summary>
		public static void ShowRelatedTitlesNotFoundMessage(Action continueAction, Action timeOutAction)
		{
			LogHelper.Instance.Log("Showing Simple Message: {0}", Resources.related_movies_popup_header);
			ShowModal(new ModalParameters(ModalType.Informational)
			{
				TitleText = Resources.related_movies_popup_header,
				MessageText = Resources.related_movies_not_found_message,
				Button1Text = Resources.got_it_button.ToUpper(),
				TimeOut = GetDefaultMessageTimeOut(30000, "long"),
				Button1Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "RelatedTitlesNotFoundMessage"
			});
		}

		/// <summary>
		/// The caller supplies already-localized title, message and button text. No TimeOut is set,
		/// so the default medium timeout applies, and nothing is logged before showing.
		/// </summary>
		public static void ShowAuthErrorMessage(string cultureSpecificTitle, string cultureSpecificMessage, string cultureSpecificButtonText, Action continueAction, Action timeOutAction, List<string> analyticsContexts = null)
		{
			// Error with a title gives "error_modal_title_title_style". If the caller passes a
			// blank title, it becomes "error_modal_no_title_title_style". No ActorTag is set, so
			// no ShowMessageActorTag property is recorded.
			ShowModal(new ModalParameters(ModalType.Error)
			{
				TitleText = cultureSpecificTitle,
				MessageText = cultureSpecificMessage,
				Button1Text = cultureSpecificButtonText,
				Button1Action = continueAction,
				TimeOutAction = timeOutAction,
				AnalyticsContextList = analyticsContexts
			});
		}

		/// <summary>
		/// Button 1 goes back and button 2 runs continueAction. Only the back label is upper-cased,
		/// so the sign-out label keeps its resource casing. ViewName identifies the popup, since
		/// there is no ActorTag.
		/// </summary>
		public static void ShowLogOutWarning(Action timeOutAction, Action backAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing Log out warning message");
			ShowModal(new ModalParameters(ModalType.Dialog)
			{
				TitleText = Resources.sign_out_dialog_title,
				MessageText = Resources.sign_out_dialog_message,
				Button1Text = Resources.back_button.ToUpper(),
				Button2Text = Resources.sign_out_button,
				TimeOutAction = timeOutAction,
				Button1Action = backAction,
				Button2Action = continueAction,
				ViewName = "SignOutWarningMessage",
				TimeOut = GetDefaultMessageTimeOut(30000, "long")
			});
		}

		/// <summary>
		/// No title is set, so the no-title title style is used.
		/// </summary>
		public static void ShowPerksCreateAccountError(Action timeOutAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing Perks Create Account Error");
			// No ActorTag is set, so ShowMessagePopupView skips the analytics property. The title
			// is absent, so "modal_no_title_title_style" applies.
			ShowModal(new ModalParameters(ModalType.Informational)
			{
				MessageText = Resources.perks_sign_up_cannot_create_account_message,
				Button1Text = Resources.okay.ToUpper(),
				TimeOut = GetDefaultMessageTimeOut(30000, "long"),
				Button1Action = continueAction,
				TimeOutAction = timeOutAction,
				ViewName = "PerksCreateAccountError"
			});
		}

		/// <summary>
		/// Same layout as the create-account error: message only, one upper-cased OK button, the
		/// "long" timeout, and a ViewName instead of an ActorTag.
		/// </summary>
		public static void ShowInventoryError(Action timeOutAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing Inventory Error");
			ShowModal(new ModalParameters(ModalType.Informational)
			{
				MessageText = Resources.inventory_error,
				Button1Text = Resources.okay.ToUpper(),
				TimeOut = GetDefaultMessageTimeOut(30000, "long"),
				Button1Action = continueAction,
				TimeOutAction = timeOutAction,
				ViewName = "InventoryError"
			});
		}

		/// <summary>
		/// No message is set, so the title alone carries the text and the no-message style applies.
		/// </summary>
		public static void ShowLoyaltyIsDownOnLoginMessage(Action timeOutAction, Action continueAction)
		{
			// Shares the "LoyaltyIsDownMessage" ActorTag with ShowLoyaltyIsDownMessage, so the tag
			// alone cannot split the two. This one has a title only and the "long" timeout. The
			// other has a message and the "short" timeout.
			LogHelper.Instance.Log("Showing loyalty is down on login message");
			ShowModal(new ModalParameters(ModalType.Error)
			{
				TitleText = Resources.personalization_service_error_KLI0005,
				Button1Text = Resources.okay.ToUpper(),
				TimeOut = GetDefaultMessageTimeOut(30000, "long"),
				Button1Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "LoyaltyIsDownMessage"
			});
		}

		/// <summary>
		/// backAction is accepted but never wired to a button. Only continueAction and
		/// timeOutAction can fire.
		/// </summary>
		public static void ShowMissingBraritoPlusRentalItemMessage(Action timeOutAction, Action backAction, Action continueAction)
		{
			// No TimeOut or ActorTag is set. The medium default applies and no actor tag property
			// is recorded.
			LogHelper.Instance.Log("Showing missing brarito+ rental item message");
			ShowModal(new ModalParameters(ModalType.Error)
			{
				TitleText = Resources.brarito_plus_missing_item_error_title,
				MessageText = Resources.brarito_plus_missing_item_error_message,
				Button1Text = Resources.okay.ToUpper(),
				TimeOutAction = timeOutAction,
				Button1Action = continueAction
			});
		}

		/// <summary>
		/// Error with title and message, one upper-cased OK button. TimeOut is unset, so the medium
		/// default closes it through timeOutAction.
		/// </summary>
		public static void ShowBraritoPlusCartFullMessage(Action timeOutAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing brarito+ cart full message");
			ShowModal(new ModalParameters(ModalType.Error)
			{
				TitleText = Resources.brarito_plus_cart_full_message_title,
				MessageText = Resources.brarito_plus_cart_full_message_body,
				Button1Text = Resources.okay.ToUpper(),
				TimeOutAction = timeOutAction,
				Button1Action = continueAction
			});
		}

		/// <summary>
		/// The tier 1 and tier 2 methods differ only in their title and message resources. Both use
		/// the same close-button resource, and it is not upper-cased.
		/// </summary>
		public static void ShowBraritoPlusFreeOneNightRentalAlreadyUsedTier1Message(Action timeOutAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing brarito+ monthly free 1-night rental already used tier1 message");
			ShowModal(new ModalParameters(ModalType.Error)
			{
				TitleText = Resources.brarito_plus_already_used_tier1_header,
				MessageText = Resources.brarito_plus_already_used_tier1_message,
				Button1Text = Resources.brarito_plus_already_used_close_button_text,
				TimeOutAction = timeOutAction,
				Button1Action = continueAction
			});
		}

		/// <summary>
		/// Same as the tier 1 method, with the tier 2 resources. TimeOut is unset, so the medium
		/// default applies.
		/// </summary>
		public static void ShowBraritoPlusFreeOneNightRentalAlreadyUsedTier2Message(Action timeOutAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing brarito+ monthly free 1-night rental already used tier2 message");
			ShowModal(new ModalParameters(ModalType.Error)
			{
				TitleText = Resources.brarito_plus_already_used_tier2_header,
				MessageText = Resources.brarito_plus_already_used_tier2_message,
				Button1Text = Resources.brarito_plus_already_used_close_button_text,
				TimeOutAction = timeOutAction,
				Button1Action = continueAction
			});
		}

		/// <summary>
		/// The timeout runs the same continueAction as the button, so the flow goes on whether or
		/// not the user taps.
		/// </summary>
		public static void ShowBraritoPlusFreeOneNightRentalApplied(Action continueAction)
		{
			// No message text and no TimeOut, so the no-message style and the medium default
			// apply.
			LogHelper.Instance.Log("Showing brarito+ monthly free 1-night rental appllied message");
			ShowModal(new ModalParameters(ModalType.Informational)
			{
				TitleText = Resources.brarito_plus_added_free_1_night_rental_title,
				Button1Text = Resources.okay.ToUpper(),
				Button1Action = continueAction,
				TimeOutAction = continueAction
			});
		}

		/// <summary>
		/// backAction is accepted but not wired. Only the single OK button and the timeout act.
		/// </summary>
		public static void ShowBraritoPlusPerksPointErrorMessage(Action timeOutAction, Action backAction, Action continueAction)
		{
			// Error with title and message. No ActorTag and no TimeOut, so the medium default
			// applies and no tag property is recorded.
			LogHelper.Instance.Log("Showing brarito+ cart full message");
			ShowModal(new ModalParameters(ModalType.Error)
			{
				TitleText = Resources.brarito_plus_perks_points_redemption_error_title,
				MessageText = Resources.brarito_plus_perks_points_redemption_error_message,
				Button1Text = Resources.okay.ToUpper(),
				TimeOutAction = timeOutAction,
				Button1Action = continueAction
			});
		}

		/// <summary>
		/// Error with title, message and one upper-cased OK button. TimeOut and ActorTag are both
		/// unset.
		/// </summary>
		public static void ShowBraritoPlusMultiNightPriceErrorMessage(Action timeOutAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing brarito+ multi-night price error message");
			ShowModal(new ModalParameters(ModalType.Error)
			{
				TitleText = Resources.brarito_plus_multi_night_error_title,
				MessageText = Resources.brarito_plus_multi_night_error_message,
				Button1Text = Resources.okay.ToUpper(),
				TimeOutAction = timeOutAction,
				Button1Action = continueAction
			});
		}

		/// <summary>
		/// Timeout and button both run continueAction. The analytics context names this signup
		/// error case.
		/// </summary>
		public static void ShowBraritoPlusGenericErrorMessage(Action continueAction)
		{
			// Error with a title gives "error_modal_title_title_style". With TimeOut unset, the
			// medium default decides how long it waits before the shared action runs. No log line
			// is written here besides ShowModal's own.
			ShowModal(new ModalParameters(ModalType.Error)
			{
				TitleText = Resources.brarito_plus_signup_generic_error_title,
				MessageText = Resources.brarito_plus_signup_generic_error_message,
				Button1Text = Resources.okay.ToUpper(),
				Button1Action = continueAction,
				TimeOutAction = continueAction,
				AnalyticsContextList = new List<string>
				{
					"Brarito+ signup generic error"
				}
			});
		}

		/// <summary>
		/// This method and the next three follow one acknowledge-only pattern: Error type, one
		/// upper-cased OK button, continueAction on both the button and the timeout, and a
		/// different analytics context string for each case.
		/// </summary>
		public static void ShowStarzGenericErrorMessage(Action continueAction)
		{
			ShowModal(new ModalParameters(ModalType.Error)
			{
				TitleText = Resources.starz_signup_generic_error_title,
				MessageText = Resources.starz_signup_generic_error_message,
				Button1Text = Resources.okay.ToUpper(),
				Button1Action = continueAction,
				TimeOutAction = continueAction,
				AnalyticsContextList = new List<string>
				{
					"Starz signup generic error"
				}
			});
		}

		/// <summary>
		/// Analytics context names the existing-subscription case. Nothing else differs from the
		/// generic signup error except the resources.
		/// </summary>
		public static void ShowStarzExistingSubscriptionErrorMessage(Action continueAction)
		{
			ShowModal(new ModalParameters(ModalType.Error)
			{
				TitleText = Resources.starz_signup_existing_subscription_error_title,
				MessageText = Resources.starz_signup_existing_subscription_error_message,
				Button1Text = Resources.okay.ToUpper(),
				Button1Action = continueAction,
				TimeOutAction = continueAction,
				AnalyticsContextList = new List<string>
				{
					"Starz signup existing subscription error"
				}
			});
		}

		/// <summary>
		/// Analytics context names the eligibility case. The shape is the same as the other signup
		/// errors.
		/// </summary>
		public static void ShowStarzEligibilityErrorMessage(Action continueAction)
		{
			ShowModal(new ModalParameters(ModalType.Error)
			{
				TitleText = Resources.starz_signup_eligibility_error_title,
				MessageText = Resources.starz_signup_eligibility_error_message,
				Button1Text = Resources.okay.ToUpper(),
				Button1Action = continueAction,
				TimeOutAction = continueAction,
				AnalyticsContextList = new List<string>
				{
					"Starz signup eligibility error"
				}
			});
		}

		/// <summary>
		/// Analytics context names the existing-account case. The shape is the same as the other
		/// signup errors.
		/// </summary>
		public static void ShowStarzExistingAccountErrorMessage(Action continueAction)
		{
			ShowModal(new ModalParameters(ModalType.Error)
			{
				TitleText = Resources.starz_signup_existing_account_error_title,
				MessageText = Resources.starz_signup_existing_account_error_message,
				Button1Text = Resources.okay.ToUpper(),
				Button1Action = continueAction,
				TimeOutAction = continueAction,
				AnalyticsContextList = new List<string>
				{
					"Starz signup error existing Brarito Account"
				}
			});
		}

		/// <summary>
		/// Same acknowledge-only pattern as the generic signup error above, with the
		/// existing-subscription resources and context.
		/// </summary>
		public static void ShowBraritoPlusExistingSubscriptionErrorMessage(Action continueAction)
		{
			ShowModal(new ModalParameters(ModalType.Error)
			{
				TitleText = Resources.brarito_plus_signup_existing_subscription_error_title,
				MessageText = Resources.brarito_plus_signup_existing_subscription_error_message,
				Button1Text = Resources.okay.ToUpper(),
				Button1Action = continueAction,
				TimeOutAction = continueAction,
				AnalyticsContextList = new List<string>
				{
					"Brarito+ signup existing subscription error"
				}
			});
		}

		/// <summary>
		/// Same acknowledge-only pattern, with the existing-account resources and context.
		/// </summary>
		public static void ShowBraritoPlusExistingAccountErrorMessage(Action continueAction)
		{
			ShowModal(new ModalParameters(ModalType.Error)
			{
				TitleText = Resources.brarito_plus_signup_existing_account_error_title,
				MessageText = Resources.brarito_plus_signup_existing_account_error_message,
				Button1Text = Resources.okay.ToUpper(),
				Button1Action = continueAction,
				TimeOutAction = continueAction,
				AnalyticsContextList = new List<string>
				{
					"Brarito+ signup error existing Brarito Account"
				}
			});
		}

		/// <summary>
		/// Button 1 declines and button 2 accepts. The timeout uses the "short" setting with a
		/// 30000 ms fallback.
		/// </summary>
		public static void ShowOfferTimeoutMessage(Action timeOutAction, Action backAction, Action continueAction)
		{
			// Informational type but with two buttons, so button 1 takes the two-button style. The
			// ActorTag records "OfferTimeoutMessage" for analytics.
			LogHelper.Instance.Log("Showing offer dialog timeout message");
			ShowModal(new ModalParameters(ModalType.Informational)
			{
				TitleText = Resources.offer_timeout_title,
				MessageText = Resources.offer_timeout_message,
				Button1Text = Resources.no_thanks_button_text.ToUpper(),
				Button2Text = Resources.yes_button_mixed_case.ToUpper(),
				TimeOut = GetDefaultMessageTimeOut(30000, "short"),
				Button1Action = backAction,
				Button2Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "OfferTimeoutMessage"
			});
		}

		/// <summary>
		/// Button2Text is assigned before Button1Text; object initializer order has no effect on
		/// layout. Button 1 is always the left/"no" action.
		/// </summary>
		public static void ShowSwapPromoForBraritoPlusBenefitMessage(Action timeOutAction, Action backAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing swap promo for Brarito+ free one night rental message");
			// No message, so the title carries the question. Uses the "short" timeout with a 30000
			// ms fallback, and a ViewName instead of an ActorTag.
			ShowModal(new ModalParameters(ModalType.Dialog)
			{
				TitleText = Resources.swap_promo_with_brarito_plus_benefit,
				Button2Text = Resources.yes_button,
				Button1Text = Resources.no_button,
				Button1Action = backAction,
				TimeOutAction = timeOutAction,
				Button2Action = continueAction,
				TimeOut = GetDefaultMessageTimeOut(30000, "short"),
				ViewName = "SwapPromoForBraritoPlusFreeOneNightRental"
			});
		}

		/// <summary>
		/// Mirror of the swap method above: the same yes/no buttons, actions and "short" timeout,
		/// with a different title and ViewName.
		/// </summary>
		public static void ShowSwapBraritoPlusBenefitForPromoMessage(Action timeOutAction, Action backAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing swap Brarito+ benefit for promo message");
			ShowModal(new ModalParameters(ModalType.Dialog)
			{
				TitleText = Resources.swap_brarito_plus_benefit_with_promo,
				Button2Text = Resources.yes_button,
				Button1Text = Resources.no_button,
				Button1Action = backAction,
				TimeOutAction = timeOutAction,
				Button2Action = continueAction,
				TimeOut = GetDefaultMessageTimeOut(30000, "short"),
				ViewName = "SwapBraritoPlusBenefitForPromo"
			});
		}

		/// <summary>
		/// Authorize error using the acknowledge-only pattern of the signup errors: continueAction
		/// on button and timeout, no ActorTag.
		/// </summary>
		public static void ShowBraritoPlusAuthorizeErrorMessage(Action continueAction)
		{
			ShowModal(new ModalParameters(ModalType.Error)
			{
				TitleText = Resources.auth_error_brarito_plus_auth_declined_title,
				MessageText = Resources.auth_error_brarito_plus_auth_declined_message,
				Button1Text = Resources.okay.ToUpper(),
				Button1Action = continueAction,
				TimeOutAction = continueAction,
				AnalyticsContextList = new List<string>
				{
					"Brarito+ signup authorize error"
				}
			});
		}

		/// <summary>
		/// Same ActorTag as the on-login variant, but with a message body and the "short" timeout
		/// with a 30000 ms fallback.
		/// </summary>
		public static void ShowLoyaltyIsDownMessage(Action timeOutAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing loyalty is down message");
			ShowModal(new ModalParameters(ModalType.Error)
			{
				TitleText = Resources.loyalty_down_dialog_title,
				MessageText = Resources.loyalty_down_dialog_text,
				Button1Text = Resources.okay.ToUpper(),
				TimeOut = GetDefaultMessageTimeOut(30000, "short"),
				Button1Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "LoyaltyIsDownMessage"
			});
		}

		/// <summary>
		/// Offer text comes from PromotionService at show time, so it reflects the promotion
		/// running at that moment.
		/// </summary>
		public static void ShowInCartOfferMessage(Action timeOutAction, Action backAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing in cart offer message");
			// Header, message and both button labels all come from this one object, read before
			// ModalParameters is built.
			InCartOfferMessageText offer = PromotionService.Instance.GetInCartOfferMessageText();
			// While a free in-cart offer runs, or a rent-two offer runs and the cart validates for
			// it, the popup is treated as an in-cart promo.
			bool isInCartPromo = PromotionService.Instance.IsFreeInCartOfferRunning || (PromotionService.Instance.IsRentTwoInCartOfferRunning && PromotionService.Instance.ValidateRentTwoInCartPromo().IsCartValid);
			// The || short-circuits, so ValidateRentTwoInCartPromo runs only when no free in-cart
			// offer is running. With an in-cart promo, Button1Text is null. Button 1 is then
			// collapsed though still styled for two buttons, leaving only the yes button.
			// Otherwise offer.NoButtonText shows as button 1 and runs backAction.
			ShowModal(new ModalParameters(ModalType.Dialog)
			{
				TitleText = offer.Header,
				MessageText = offer.Message,
				Button1Text = (isInCartPromo ? null : offer.NoButtonText),
				Button2Text = offer.YesButtonText,
				TimeOut = GetDefaultMessageTimeOut(30000, "long"),
				Button1Action = backAction,
				Button2Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "InCartOfferMessage"
			});
		}

		/// <summary>
		/// Error type with one button. The continue label is not upper-cased. Uses the "long"
		/// timeout with a 30000 ms fallback.
		/// </summary>
		public static void ShowGiftCardNotEnabledMessage(Action timeOutAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing gift card not enabled message");
			ShowModal(new ModalParameters(ModalType.Error)
			{
				TitleText = Resources.gc_not_available_title,
				MessageText = Resources.gc_not_available,
				Button1Text = Resources.continue_button,
				TimeOut = GetDefaultMessageTimeOut(30000, "long"),
				Button1Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "GiftCardNotEnabledMessage"
			});
		}

		/// <summary>
		/// This overload offers a choice: button 1 skips the promo and button 2 keeps it. The
		/// two-action overload below only acknowledges.
		/// </summary>
		public static void ShowTitleLevelPromoCodeInvalidWarning(Action timeOutAction, Action backAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing promo code invalid warning");
			// Asks for the medium default explicitly, with the same result as leaving TimeOut
			// null. Shares its title and message resources with the single-button overload.
			ShowModal(new ModalParameters(ModalType.Dialog)
			{
				TitleText = Resources.tsp_invalid_header2,
				MessageText = Resources.tsp_invalid_message,
				Button1Text = Resources.do_not_use_promo_button,
				Button2Text = Resources.use_promo_button,
				TimeOut = GetDefaultMessageTimeOut(),
				Button1Action = backAction,
				Button2Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "PromoCodeInvalidWarning"
			});
		}

		/// <summary>
		/// Single-button form of the title-level promo warning. It has its own ActorTag and
		/// analytics context, so the two cases can be told apart in analytics.
		/// </summary>
		public static void ShowTitleLevelPromoCodeInvalidWarning(Action timeOutAction, Action continueAction)
		{
			// Its log text differs from the choice overload's log text, so the two can also be
			// told apart in logs.
			LogHelper.Instance.Log("Showing title level promo code invalid warning");
			ShowModal(new ModalParameters(ModalType.Informational)
			{
				TitleText = Resources.tsp_invalid_header2,
				MessageText = Resources.tsp_invalid_message,
				Button1Text = Resources.continue_button,
				TimeOut = GetDefaultMessageTimeOut(),
				Button1Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "TitleLevelPromoCodeInvalidWarning",
				AnalyticsContextList = new List<string>
				{
					"titlelevelpromoWarning"
				}
			});
		}

		/// <summary>
		/// The message is caller-supplied, so wording can vary per failure. This overload gives the
		/// use/don't-use choice.
		/// </summary>
		public static void ShowFirstNightFreePromoCodeInvalidWarning(Action timeOutAction, Action backAction, Action continueAction, string message)
		{
			// Informational, even though it offers two choices. The title comes from
			// tsp_invalid_header, not the header2 resource used by the title-level warnings.
			LogHelper.Instance.Log("Showing first night free promo code invalid warning");
			ShowModal(new ModalParameters(ModalType.Informational)
			{
				TitleText = Resources.tsp_invalid_header,
				MessageText = message,
				Button1Text = Resources.do_not_use_promo_button,
				Button2Text = Resources.use_promo_button,
				TimeOut = GetDefaultMessageTimeOut(),
				Button1Action = backAction,
				Button2Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "FirstNightFreePromoCodeInvalidWarning"
			});
		}

		/// <summary>
		/// Acknowledge-only form with the same log line as the overload above. The analytics
		/// context is what separates the two.
		/// </summary>
		public static void ShowFirstNightFreePromoCodeInvalidWarning(Action timeOutAction, Action continueAction, string message)
		{
			// Same ActorTag as the choice overload, with a single continue button.
			LogHelper.Instance.Log("Showing first night free promo code invalid warning");
			ShowModal(new ModalParameters(ModalType.Informational)
			{
				TitleText = Resources.tsp_invalid_header,
				MessageText = message,
				Button1Text = Resources.continue_button,
				TimeOut = GetDefaultMessageTimeOut(),
				Button1Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "FirstNightFreePromoCodeInvalidWarning",
				AnalyticsContextList = new List<string>
				{
					"firstnightfreepromoWarning"
				}
			});
		}

		/// <summary>
		/// Choice form. It shares the "PromoCodeInvalidWarning" ActorTag with the title-level
		/// warning, so that tag alone does not identify the promo kind.
		/// </summary>
		public static void ShowRxGxPromoCodeInvalidWarning(Action timeOutAction, Action backAction, Action continueAction, string message)
		{
			// The log text also matches the title-level choice overload. Of the three labels, only
			// the analytics context "rxgxWarning" marks this popup apart.
			LogHelper.Instance.Log("Showing promo code invalid warning");
			ShowModal(new ModalParameters(ModalType.Dialog)
			{
				TitleText = Resources.oops,
				MessageText = message,
				Button1Text = Resources.do_not_use_promo_button,
				Button2Text = Resources.use_promo_button,
				TimeOut = GetDefaultMessageTimeOut(),
				Button1Action = backAction,
				Button2Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "PromoCodeInvalidWarning",
				AnalyticsContextList = new List<string>
				{
					"rxgxWarning"
				}
			});
		}

		/// <summary>
		/// Acknowledge form. It shares the "rxgxWarning" context with the choice form but has its
		/// own ActorTag.
		/// </summary>
		public static void ShowRxGxPromoCodeInvalidWarning(Action timeOutAction, Action continueAction, string message)
		{
			LogHelper.Instance.Log("Showing rxgx promo code invalid warning");
			ShowModal(new ModalParameters(ModalType.Informational)
			{
				TitleText = Resources.oops,
				MessageText = message,
				Button1Text = Resources.continue_button,
				TimeOut = GetDefaultMessageTimeOut(),
				Button1Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "PromoCodeRxGxInvalidWarning",
				AnalyticsContextList = new List<string>
				{
					"rxgxWarning"
				}
			});
		}

		/// <summary>
		/// Title and message both come from the caller. A blank title switches to
		/// "error_modal_no_title_title_style", and a blank message to the no-message style.
		/// </summary>
		public static void ShowPromoCodeInvalidForCartItemsWarning(Action timeOutAction, Action continueAction, string title, string message)
		{
			LogHelper.Instance.Log("Showing promo code invalid for cart items warning");
			ShowModal(new ModalParameters(ModalType.Error)
			{
				TitleText = title,
				MessageText = message,
				Button1Text = Resources.continue_button,
				TimeOut = GetDefaultMessageTimeOut(),
				Button1Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "PromoCodeInvalidForCartItemsWarning",
				AnalyticsContextList = new List<string>
				{
					"promoCodeInvalidForCartItemsWarning"
				}
			});
		}

		/// <summary>
		/// Uses okay_button as it is, not upper-cased, unlike the methods that call okay.ToUpper().
		/// </summary>
		public static void ShowPromoCodeAlreadyUsedWarning(Action timeOutAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing promo code already used warning");
			ShowModal(new ModalParameters(ModalType.Informational)
			{
				TitleText = Resources.promo_code_already_used_message_title,
				MessageText = Resources.promo_code_already_used_message,
				Button1Text = Resources.okay_button,
				TimeOut = GetDefaultMessageTimeOut(),
				Button1Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "PromoCodeAlreadyUsedWarning",
				AnalyticsContextList = new List<string>
				{
					"promoAlreadyUsed"
				}
			});
		}

		/// <summary>
		/// Error type, so the title uses the error title style. It has its own ActorTag and
		/// analytics context.
		/// </summary>
		public static void ShowPromoCodeNotValidAtThisLocationWarning(Action timeOutAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing promo code not valid at this location warning");
			ShowModal(new ModalParameters(ModalType.Error)
			{
				TitleText = Resources.promo_code_not_valid_location_title,
				MessageText = Resources.promo_code_not_valid_location_message,
				Button1Text = Resources.okay_button,
				TimeOut = GetDefaultMessageTimeOut(),
				Button1Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "PromoCodeNotValidAtThisLocationWarning",
				AnalyticsContextList = new List<string>
				{
					"promoInvalidLocation"
				}
			});
		}

		/// <summary>
		/// Error type with its own ActorTag and analytics context. The timeout is the medium
		/// default.
		/// </summary>
		public static void ShowPromoCodeForOnDemandWarning(Action timeOutAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing promo code for on demand warning");
			ShowModal(new ModalParameters(ModalType.Error)
			{
				TitleText = Resources.promo_code_for_on_demand_title,
				MessageText = Resources.promo_code_for_on_demand_message,
				Button1Text = Resources.okay_button,
				TimeOut = GetDefaultMessageTimeOut(),
				Button1Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "PromoCodeForOnDemandWarning",
				AnalyticsContextList = new List<string>
				{
					"promoForOnDemand"
				}
			});
		}

		/// <summary>
		/// Shares the "promoCantBeUsed" context with the game-required warning. Only the ActorTag
		/// separates them in analytics.
		/// </summary>
		public static void ShowPromoCodeValidationFailureWarning(Action timeOutAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing promo code validation failure warning");
			ShowModal(new ModalParameters(ModalType.Informational)
			{
				TitleText = Resources.promo_code_validation_failure_message_title,
				MessageText = Resources.promo_code_validation_failure_message,
				Button1Text = Resources.okay_button,
				TimeOut = GetDefaultMessageTimeOut(),
				Button1Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "PromoCodeValidationFailureWarning",
				AnalyticsContextList = new List<string>
				{
					"promoCantBeUsed"
				}
			});
		}

		/// <summary>
		/// Same context string as the validation-failure warning, with a different ActorTag and
		/// resources.
		/// </summary>
		public static void ShowPromoCodeGameRequiredWarning(Action timeOutAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing promo code game required warning");
			ShowModal(new ModalParameters(ModalType.Informational)
			{
				TitleText = Resources.promo_code_game_required_title,
				MessageText = Resources.promo_code_game_required_message,
				Button1Text = Resources.okay_button,
				TimeOut = GetDefaultMessageTimeOut(),
				Button1Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "PromoCodeGameRequiredWarning",
				AnalyticsContextList = new List<string>
				{
					"promoCantBeUsed"
				}
			});
		}

		/// <summary>
		/// Informational acknowledge popup with the "promoNotValid" context and the medium default
		/// timeout.
		/// </summary>
		public static void ShowPromoCodeNotValidWarning(Action timeOutAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing promo code not valid warning");
			ShowModal(new ModalParameters(ModalType.Informational)
			{
				TitleText = Resources.promo_code_not_valid_message_title,
				MessageText = Resources.promo_code_not_valid_message,
				Button1Text = Resources.okay_button,
				TimeOut = GetDefaultMessageTimeOut(),
				Button1Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "PromoCodeNotValidWarning",
				AnalyticsContextList = new List<string>
				{
					"promoNotValid"
				}
			});
		}

		/// <summary>
		/// Title and continue-button text come from the caller. No TimeOut is set, so the default
		/// medium timeout applies.
		/// </summary>
		public static void ShowPromoCodeDiscountRestrictionWarning(string title, string continueButtonText, Action timeOutAction, Action backAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing promo code discount restriction warning message");
			// Button 1's label is upper-cased. Button 2's text comes from the caller unchanged. If
			// the caller passes a blank continueButtonText, button 2 is hidden and button 1 falls
			// back to the one-button style.
			ShowModal(new ModalParameters(ModalType.Dialog)
			{
				TitleText = title,
				MessageText = Resources.promo_code_discount_restriction_warning_message,
				Button1Text = Resources.no_thanks_button.ToUpper(),
				Button2Text = continueButtonText,
				TimeOutAction = timeOutAction,
				Button1Action = backAction,
				Button2Action = continueAction,
				ViewName = "PromoCodeDiscountRestrictionWarningPopupView",
				AnalyticsContextList = new List<string> { "PromoCodeDiscountRestrictionWarningPopupView" }
			});
		}

		/// <summary>
		/// Button 1 sends the user back to add a movie. Button 2's text comes from the caller.
		/// </summary>
		public static void ShowPromoCodeReturnVisitIneligibleCartWarning(string button2Text, Action timeOutAction, Action backAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing promo code return visit ineligible cart warning message");
			// Error type with two buttons. TimeOut is unset, so the medium default applies and
			// then runs timeOutAction.
			ShowModal(new ModalParameters(ModalType.Error)
			{
				TitleText = Resources.promo_code_return_visit_ineligible_cart_warning_title,
				MessageText = Resources.promo_code_return_visit_ineligible_cart_warning_message,
				Button1Text = Resources.add_movie_button_text.ToUpper(),
				Button2Text = button2Text,
				TimeOutAction = timeOutAction,
				Button1Action = backAction,
				Button2Action = continueAction,
				ViewName = "PromoCodeReturnVisitIneligibleCartWarningPopupView",
				AnalyticsContextList = new List<string> { "PromoCodeReturnVisitIneligibleCartWarningPopupView" }
			});
		}

		/// <summary>
		/// One upper-cased button, no TimeOut, and the same string for ViewName and analytics
		/// context.
		/// </summary>
		public static void ShowPromoCodeIneligibleCartWarning(Action timeOutAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing promo code ineligible cart warning message");
			ShowModal(new ModalParameters(ModalType.Error)
			{
				TitleText = Resources.promo_code_ineligible_cart_warning_title,
				MessageText = Resources.promo_code_ineligible_cart_warning_message,
				Button1Text = Resources.got_it_button.ToUpper(),
				TimeOutAction = timeOutAction,
				Button1Action = continueAction,
				ViewName = "PromoCodeIneligibleCartWarningPopupView",
				AnalyticsContextList = new List<string> { "PromoCodeIneligibleCartWarningPopupView" }
			});
		}

		/// <summary>
		/// Purchase variant of the ineligible-cart warning. Its continue label is not upper-cased.
		/// </summary>
		public static void ShowPromoCodeIneligibleCartPurchaseWarning(Action timeOutAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing promo code ineligible cart purchase warning message");
			ShowModal(new ModalParameters(ModalType.Error)
			{
				TitleText = Resources.promo_code_ineligible_cart_purchase_warning_title,
				MessageText = Resources.promo_code_ineligible_cart_purchase_warning_message,
				Button1Text = Resources.continue_button,
				TimeOutAction = timeOutAction,
				Button1Action = continueAction,
				ViewName = "PromoCodeIneligibleCartPurchaseWarningPopupView",
				AnalyticsContextList = new List<string> { "PromoCodeIneligibleCartPurchaseWarningPopupView" }
			});
		}

		/// <summary>
		/// Rental variant. It differs from the purchase variant only in resources, ViewName and
		/// context.
		/// </summary>
		public static void ShowPromoCodeIneligibleCartRentalWarning(Action timeOutAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing promo code ineligible cart rental warning message");
			ShowModal(new ModalParameters(ModalType.Error)
			{
				TitleText = Resources.promo_code_ineligible_cart_rental_warning_title,
				MessageText = Resources.promo_code_ineligible_cart_rental_warning_message,
				Button1Text = Resources.continue_button,
				TimeOutAction = timeOutAction,
				Button1Action = continueAction,
				ViewName = "PromoCodeIneligibleCartRentalWarningPopupView",
				AnalyticsContextList = new List<string> { "PromoCodeIneligibleCartRentalWarningPopupView" }
			});
		}

		/// <summary>
		/// Button 1 goes back and button 2 continues with the removal. Uses the medium default
		/// timeout.
		/// </summary>
		public static void ShowInCartCancelWarning(Action timeOutAction, Action backAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing in cart offer cancel warning message popup");
			ShowModal(new ModalParameters(ModalType.Dialog)
			{
				TitleText = Resources.in_cart_remove_item_warning_header,
				MessageText = Resources.in_cart_remove_item_warning_message,
				Button1Text = Resources.back_button.ToUpper(),
				Button2Text = Resources.continue_button,
				TimeOut = GetDefaultMessageTimeOut(),
				Button1Action = backAction,
				Button2Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "InCartCancelWarning"
			});
		}

		/// <summary>
		/// Title and message are read from the macro service at show time under "Subplatform:"
		/// keys, not from Resources.
		/// </summary>
		public static void ShowSubPlatformWarning(Action timeOutAction, Action backAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing Sub Platform Warning message popup");
			// The macro service is looked up on every call, not cached, so the text reflects the
			// macros at show time.
			IMacroService kioskMacroService = ServiceLocator.Instance.GetService<IMacroService>();
			ShowModal(new ModalParameters(ModalType.Dialog)
			{
				TitleText = kioskMacroService["Subplatform:Header"],
				MessageText = kioskMacroService["Subplatform:Message"],
				Button1Text = Resources.back_uppercase_button,
				Button2Text = Resources.okay_button,
				TimeOut = GetDefaultMessageTimeOut(),
				Button1Action = backAction,
				Button2Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "SubPlatformWarning",
				AnalyticsContextList = new List<string>
				{
					"subplatformWarning"
				}
			});
		}

		/// <summary>
		/// Only a header macro is read, so the popup shows no message block.
		/// </summary>
		public static void ShowADAPurchaseWarning(Action timeOutAction, Action backAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing ADA Purchase Warning message popup");
			// Looked up on every call, like the sub-platform warning. Only the header key is read.
			IMacroService kioskMacroService = ServiceLocator.Instance.GetService<IMacroService>();
			ShowModal(new ModalParameters(ModalType.Dialog)
			{
				TitleText = kioskMacroService["ADAPurchaseWarning:Header"],
				Button1Text = Resources.back_uppercase_button,
				Button2Text = Resources.okay_button,
				TimeOut = GetDefaultMessageTimeOut(),
				Button1Action = backAction,
				Button2Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "ADAPurchaseWarning"
			});
		}

		public static void ShowPurchaseWarning(Action timeOutAction, Action backAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing Purchase Warning message popup");
			// Header and message both come from the macro service under "PurchaseWarning:" keys.
			IMacroService kioskMacroService = ServiceLocator.Instance.GetService<IMacroService>();
			ShowModal(new ModalParameters(ModalType.Dialog)
			{
				TitleText = kioskMacroService["PurchaseWarning:Header"],
				MessageText = kioskMacroService["PurchaseWarning:Message"],
				Button1Text = Resources.back_uppercase_button,
				Button2Text = Resources.okay_button,
				TimeOut = GetDefaultMessageTimeOut(),
				Button1Action = backAction,
				Button2Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "PurchaseWarning",
				AnalyticsContextList = new List<string>
				{
					"purchaseWarning"
				}
			});
		}

		/// <summary>
		/// Analytics contexts are passed through from the caller and may be null.
		/// </summary>
		public static void ShowMatureWarning(Action timeOutAction, Action backAction, Action continueAction, List<string> analyticsContexts)
		{
			LogHelper.Instance.Log("Showing Mature Warning message popup");
			// Title and message come from "MatureWarning:" macro keys at show time.
			IMacroService kioskMacroService = ServiceLocator.Instance.GetService<IMacroService>();
			ShowModal(new ModalParameters(ModalType.Dialog)
			{
				TitleText = kioskMacroService["MatureWarning:Header"],
				MessageText = kioskMacroService["MatureWarning:Message"],
				Button1Text = Resources.back_uppercase_button,
				Button2Text = Resources.okay_button,
				TimeOut = GetDefaultMessageTimeOut(),
				Button1Action = backAction,
				Button2Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "MatureWarning",
				AnalyticsContextList = analyticsContexts
			});
		}

		/// <summary>
		/// Sets both an ActorTag and a ViewName. The cancel label on button 1 runs backAction and
		/// the got-it label on button 2 runs continueAction.
		/// </summary>
		public static void Show4KAlert(Action timeOutAction, Action backAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing 4K UHD Alert message popup");
			ShowModal(new ModalParameters(ModalType.Dialog)
			{
				TitleText = Resources.four_k_alert_title,
				MessageText = Resources.four_k_alert,
				Button1Text = Resources.cancel_button.ToUpper(),
				Button2Text = Resources.got_it_button.ToUpper(),
				TimeOut = GetDefaultMessageTimeOut(),
				Button1Action = backAction,
				Button2Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "4KUHDAlert",
				AnalyticsContextList = new List<string>
				{
					"4KDialog"
				},
				ViewName = "4K_warning_popup_view"
			});
		}

		/// <summary>
		/// The three quit prompts differ only in title text, ViewName and analytics context. None
		/// sets an ActorTag, so no ShowMessageActorTag property is recorded for them.
		/// </summary>
		public static void ShowItemInCartQuitMessagePopupView(Action timeOutAction, Action backAction, Action continueAction)
		{
			// Keep browsing is button 1 and runs backAction. Quit is button 2 and runs
			// continueAction. TimeOut is unset, so the medium default applies, and there is no log
			// line.
			ShowModal(new ModalParameters(ModalType.Dialog)
			{
				TitleText = Resources.item_in_cart_quit_popup_message,
				Button1Text = Resources.keep_browsing_button.ToUpper(),
				Button2Text = Resources.quit_confirm_button.ToUpper(),
				TimeOutAction = timeOutAction,
				Button1Action = backAction,
				Button2Action = continueAction,
				ViewName = "ItemInCartQuitMessagePopupView",
				AnalyticsContextList = new List<string> { "ItemInCartQuitMessagePopupView" }
			});
		}

		/// <summary>
		/// Same as the item-in-cart quit prompt, with the signed-in empty-cart title.
		/// </summary>
		public static void ShowSignedInEmptyCartQuitMessagePopupView(Action timeOutAction, Action backAction, Action continueAction)
		{
			ShowModal(new ModalParameters(ModalType.Dialog)
			{
				TitleText = Resources.signed_in_empty_cart_quit_popup_message,
				Button1Text = Resources.keep_browsing_button.ToUpper(),
				Button2Text = Resources.quit_confirm_button.ToUpper(),
				TimeOutAction = timeOutAction,
				Button1Action = backAction,
				Button2Action = continueAction,
				ViewName = "SignedInEmptyCartQuitMessagePopupView",
				AnalyticsContextList = new List<string> { "SignedInEmptyCartQuitMessagePopupView" }
			});
		}

		/// <summary>
		/// Same again, with the signed-in item-in-cart title.
		/// </summary>
		public static void ShowSignedInItemInCartQuitMessagePopupView(Action timeOutAction, Action backAction, Action continueAction)
		{
			ShowModal(new ModalParameters(ModalType.Dialog)
			{
				TitleText = Resources.signed_in_item_in_cart_quit_popup_message,
				Button1Text = Resources.keep_browsing_button.ToUpper(),
				Button2Text = Resources.quit_confirm_button.ToUpper(),
				TimeOutAction = timeOutAction,
				Button1Action = backAction,
				Button2Action = continueAction,
				ViewName = "SignedInItemInCartQuitMessagePopupView",
				AnalyticsContextList = new List<string> { "SignedInItemInCartQuitMessagePopupView" }
			});
		}

		/// <summary>
		/// Dialog with cancel on button 1 and remove on button 2. The remove label is not
		/// upper-cased. No log line and no TimeOut.
		/// </summary>
		public static void ShowRemoveSubscriptionWarning(Action timeOutAction, Action backAction, Action continueAction)
		{
			ShowModal(new ModalParameters(ModalType.Dialog)
			{
				TitleText = Resources.subscription_removal_title,
				MessageText = Resources.subscription_removal_message,
				Button1Text = Resources.cancel_button.ToUpper(),
				Button2Text = Resources.remove_button,
				TimeOutAction = timeOutAction,
				Button1Action = backAction,
				Button2Action = continueAction,
                ViewName = "remove_subscription_popup_view",
                AnalyticsContextList = new List<string> { "RemoveSubscription" }
            });
        }

        /// <summary>
        /// Title and message come from the caller. The button text is a fixed resource.
        /// </summary>
        public static void ShowMultiDiscAlert(string title, string message, Action timeOutAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing Multi Disc Alert message popup");
			// Informational with one upper-cased button. Sets both an ActorTag and a ViewName.
			ShowModal(new ModalParameters(ModalType.Informational)
			{
				TitleText = title,
				MessageText = message,
				Button1Text = Resources.multi_disc_warning_button_text.ToUpper(),
				TimeOut = GetDefaultMessageTimeOut(),
				Button1Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "MultiDiscAlert",
				AnalyticsContextList = new List<string>
				{
					"MultiDiscWarningDialog"
				},
				ViewName = "multi_disc_warning_popup_view"
			});
		}

		/// <summary>
		/// The timeout action is the last parameter here, while most methods in this class take it
		/// first, so callers must follow this order.
		/// </summary>
		public static void ShowDigitalCodeAlert(Action backAction, Action okAction, Action timeOutAction)
		{
			LogHelper.Instance.Log("Showing Digital Code Alert message popup");
			ShowModal(new ModalParameters(ModalType.Dialog)
			{
				TitleText = Resources.digital_code_alert_title,
				MessageText = Resources.digital_code_alert_message,
				Button1Text = Resources.back_uppercase_button,
				Button2Text = Resources.okay_button,
				TimeOut = GetDefaultMessageTimeOut(),
				Button1Action = backAction,
				Button2Action = okAction,
				TimeOutAction = timeOutAction,
				ActorTag = "DigitalCodeAlert",
				AnalyticsContextList = new List<string>
				{
					"digitalcodeincart_message_view"
				}
			});
		}

		/// <summary>
		/// Has no buttons at all, so the popup only closes through its timeout ("short" setting,
		/// 5000 ms fallback). timeOutAction must move the flow on.
		/// </summary>
		public static void ShowMessagePopupViewReturnSuccess(Action timeOutAction)
		{
			LogHelper.Instance.Log("Showing Return Success message popup");
			// Error type, so the title uses "error_modal_title_title_style" even though the
			// message reports success. No Button1Text means button 1 is collapsed too.
			ShowModal(new ModalParameters(ModalType.Error)
			{
				TitleText = Resources.title_thanks,
				MessageText = Resources.inventory_updated_message,
				TimeOut = GetDefaultMessageTimeOut(5000, "short"),
				TimeOutAction = timeOutAction,
				ActorTag = "ViewReturnSuccess"
			});
		}

		/// <summary>
		/// Dialog with close and see-new-movies buttons. No TimeOut, so the medium default applies.
		/// </summary>
		public static void ShowMessagePopupViewReturnSuccessWithBrowse(Action timeOutAction, Action backAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing Return Success with Browse message popup");
			ShowModal(new ModalParameters(ModalType.Dialog)
			{
				TitleText = Resources.return_success_with_browse_popup_title,
				MessageText = Resources.return_success_with_browse_popup_message,
				Button1Text = Resources.close_button.ToUpper(),
				Button2Text = Resources.see_new_movies_button_text.ToUpper(),
				TimeOutAction = timeOutAction,
				Button1Action = backAction,
				Button2Action = continueAction,
				ViewName = "ReturnSuccessWithBrowseMessagePopupView",
				AnalyticsContextList = new List<string> { "ReturnSuccessWithBrowseMessagePopupView" }
			});
		}

		/// <summary>
		/// The timeout is the orchestration idle timer instead of a message timeout, so this popup
		/// stays up as long as the idle period.
		/// </summary>
		public static void ShowMessageCartFull(Action timeoutAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing Cart Full message popup");
			// With no Button2Text, the single continue button takes the centred style.
			ShowModal(new ModalParameters(ModalType.Informational)
			{
				TitleText = Resources.cart_full_header,
				MessageText = Resources.cart_full_body,
				Button1Text = Resources.continue_button,
				TimeOut = OrchestrationService.GetIdleTimerTimeout(),
				Button1Action = continueAction,
				TimeOutAction = timeoutAction,
				ActorTag = "CartFull"
			});
		}

		/// <summary>
		/// No title, so "error_modal_no_title_title_style" applies and the message alone carries
		/// the text.
		/// </summary>
		public static void ShowMessagePopupViewHardwareError(Action timeOutAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing Hardware Error message popup");
			ShowModal(new ModalParameters(ModalType.Error)
			{
				MessageText = Resources.hardware_error_message,
				Button1Text = Resources.got_it_button.ToUpper(),
				TimeOut = GetDefaultMessageTimeOut(),
				Button1Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "ViewHardwareError",
				AnalyticsContextList = new List<string>
				{
					"hardwareError"
				}
			});
		}

		/// <summary>
		/// Error acknowledge popup with its own ActorTag and context, using the medium default
		/// timeout.
		/// </summary>
		public static void ShowMessagePopupViewReturnBackwardInserted(Action timeOutAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing Return Backward Inserted message popup");
			ShowModal(new ModalParameters(ModalType.Error)
			{
				TitleText = Resources.backward_insert_error_title,
				MessageText = Resources.backward_insert_error,
				Button1Text = Resources.got_it_button.ToUpper(),
				TimeOut = GetDefaultMessageTimeOut(),
				Button1Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "ViewReturnBackwardInserted",
				AnalyticsContextList = new List<string>
				{
					"returnBackwardInserted"
				}
			});
		}

		/// <summary>
		/// Uses the shared "oops" title resource, like the promo-code invalid warnings.
		/// </summary>
		public static void ShowMessagePopupViewReturnUnrecognizedBarcode(Action timeOutAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing Return Unrecognized Barcode message popup");
			ShowModal(new ModalParameters(ModalType.Error)
			{
				TitleText = Resources.oops,
				MessageText = Resources.unrecognized_barcode_returned_message,
				Button1Text = Resources.got_it_button.ToUpper(),
				TimeOut = GetDefaultMessageTimeOut(),
				Button1Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "ViewReturnUnrecognizedBarcode",
				AnalyticsContextList = new List<string>
				{
					"returnUnrecognizedBarcode"
				}
			});
		}

		/// <summary>
		/// Card-not-recognised error. Its technical-fallback variant uses the "long" timeout.
		/// </summary>
		public static void ShowMessagePopupViewCardNotRecognized(Action timeOutAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing Card Not Recognized message popup");
			ShowModal(new ModalParameters(ModalType.Error)
			{
				TitleText = Resources.invalid_card_title,
				MessageText = Resources.invalid_card_message,
				Button1Text = Resources.got_it_button.ToUpper(),
				TimeOut = GetDefaultMessageTimeOut(),
				Button1Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "ViewCardNotRecognized",
				AnalyticsContextList = new List<string>
				{
					"cardNotRecognized"
				}
			});
		}

		/// <summary>
		/// The checkout and reservation tamper popups reuse the chip-enabled ActorTag and analytics
		/// context. They are told apart only by message text.
		/// </summary>
		public static void ShowMessagePopupViewCheckoutCardReaderTampered(Action timeOutAction, Action continueAction)
		{
			// Its log text is identical to the reservation tamper popup's, so the logs cannot tell
			// the two apart either.
			LogHelper.Instance.Log("Showing Tampered card reader message popup");
			ShowModal(new ModalParameters(ModalType.Error)
			{
				TitleText = Resources.card_reader_tampered_message_title,
				MessageText = Resources.card_reader_tampered_checkout_flow_message_body,
				Button1Text = Resources.got_it_button.ToUpper(),
				TimeOut = GetDefaultMessageTimeOut(),
				Button1Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "ViewSwipedCardIsChipEnabled",
				AnalyticsContextList = new List<string>
				{
					"swipedCardIsChipEnabled"
				}
			});
		}

		/// <summary>
		/// Differs from the checkout tamper popup only in its message resource.
		/// </summary>
		public static void ShowMessagePopupViewReservationCardReaderTampered(Action timeOutAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing Tampered card reader message popup");
			ShowModal(new ModalParameters(ModalType.Error)
			{
				TitleText = Resources.card_reader_tampered_message_title,
				MessageText = Resources.card_reader_tampered_reservation_flow_message_body,
				Button1Text = Resources.got_it_button.ToUpper(),
				TimeOut = GetDefaultMessageTimeOut(),
				Button1Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "ViewSwipedCardIsChipEnabled",
				AnalyticsContextList = new List<string>
				{
					"swipedCardIsChipEnabled"
				}
			});
		}

		/// <summary>
		/// The chip-enabled popup whose ActorTag and context the tamper popups reuse.
		/// </summary>
		public static void ShowMessagePopupViewSwipedCardIsChipEnabled(Action timeOutAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing Swiped Card is chip enabled message popup");
			ShowModal(new ModalParameters(ModalType.Error)
			{
				TitleText = Resources.swiped_card_is_chip_enabled_title,
				MessageText = Resources.swiped_card_is_chip_enabled_message,
				Button1Text = Resources.got_it_button.ToUpper(),
				TimeOut = GetDefaultMessageTimeOut(),
				Button1Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "ViewSwipedCardIsChipEnabled",
				AnalyticsContextList = new List<string>
				{
					"swipedCardIsChipEnabled"
				}
			});
		}

		/// <summary>
		/// Bad chip read error with its own tag and context and the medium default timeout.
		/// </summary>
		public static void ShowMessagePopupViewBadChipReadError(Action timeOutAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing bad chip read error message popup");
			ShowModal(new ModalParameters(ModalType.Error)
			{
				TitleText = Resources.bad_chip_read_title,
				MessageText = Resources.bad_chip_read_message,
				Button1Text = Resources.got_it_button.ToUpper(),
				TimeOut = GetDefaultMessageTimeOut(),
				Button1Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "ViewBadChipReadError",
				AnalyticsContextList = new List<string>
				{
					"badChipReadError"
				}
			});
		}

		/// <summary>
		/// Contactless counterpart of the bad chip read error.
		/// </summary>
		public static void ShowMessagePopupViewBadContactlessReadError(Action timeOutAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing bad contactless read error message popup");
			ShowModal(new ModalParameters(ModalType.Error)
			{
				TitleText = Resources.bad_contactless_read_title,
				MessageText = Resources.bad_contactless_read_message,
				Button1Text = Resources.got_it_button.ToUpper(),
				TimeOut = GetDefaultMessageTimeOut(),
				Button1Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "ViewBadContactlessReadError",
				AnalyticsContextList = new List<string>
				{
					"badContactlessReadError"
				}
			});
		}

		/// <summary>
		/// Reservation mobile wallet error, in the same acknowledge pattern.
		/// </summary>
		public static void ShowMessagePopupViewReservationMobileWalletError(Action timeOutAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing Reservation Mobile Wallet error message popup");
			ShowModal(new ModalParameters(ModalType.Error)
			{
				TitleText = Resources.reservation_mobile_device_error_title,
				MessageText = Resources.reservation_mobile_device_error_message,
				Button1Text = Resources.got_it_button.ToUpper(),
				TimeOut = GetDefaultMessageTimeOut(),
				Button1Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "ViewReservationMobileWalletError",
				AnalyticsContextList = new List<string>
				{
					"reservationMobileWalletError"
				}
			});
		}

		/// <summary>
		/// Uses the "long" timeout with a 30000 ms fallback, unlike the other card-read errors,
		/// which take the medium default.
		/// </summary>
		public static void ShowMessagePopupViewCardNotRecognizedTechnicalFallback(Action timeOutAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing Card Not Recognized Technical Fallback message popup");
			ShowModal(new ModalParameters(ModalType.Error)
			{
				TitleText = Resources.technical_fallback_title,
				MessageText = Resources.technical_fallback_message,
				Button1Text = Resources.got_it_button.ToUpper(),
				TimeOut = GetDefaultMessageTimeOut(30000, "long"),
				Button1Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "ViewCardNotRecognizedTechnicalFallback",
				AnalyticsContextList = new List<string>
				{
					"cardNotRecognizedTechnicalFallback"
				}
			});
		}

		/// <summary>
		/// Error with an upper-cased OK label, not the got-it label the card errors use.
		/// </summary>
		public static void ShowMessagePopupViewGoogleWorkaroundError(Action timeOutAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing Google Workaround error message popup");
			ShowModal(new ModalParameters(ModalType.Error)
			{
				TitleText = Resources.google_workaround_error_title,
				MessageText = Resources.google_workaround_error_message,
				Button1Text = Resources.okay.ToUpper(),
				TimeOut = GetDefaultMessageTimeOut(),
				Button1Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "ViewGoogleWorkaroundError",
				AnalyticsContextList = new List<string>
				{
					"googleWorkaroundError"
				}
			});
		}

		/// <summary>
		/// The QR code image is built from a resource URL at show time. If the client service or
		/// its QR utilities are absent, the image is null and the control shows no code.
		/// </summary>
		public static void ShowMessagePopupViewGoogleNoPassFoundError(Action timeOutAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing Google No Pass Found error message popup");
			// The embedded QR control switches the dock panel to the content style. Its empty
			// QRCodeMessageText goes with the no-message QR style.
			ShowModal(new ModalParameters(ModalType.Error)
			{
				TitleText = Resources.mobile_pass_login_google_no_pass_found_error_header,
				MessageText = Resources.mobile_pass_login_google_no_pass_found_error_message,
				Button1Text = Resources.got_it_button.ToUpper(),
				TimeOut = GetDefaultMessageTimeOut(30000, "long"),
				Button1Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "ViewGoogleNoPassFoundError",
				ContentUserControl = new QRCodeDisplayUserControl
				{
					DataContext = new
					{
						QRCodeImage = ServiceLocator.Instance.GetService<IKioskClientService>()?.QRCodeUtilities?.GetQRCodeImage(Resources.mobile_pass_login_qr_code_url, true),
						MessageStyle = WPFFunctions.GetStyle(GetViewUserControl(), "modal_qr_code_display_user_control_no_message_message_style"),
						QRCodeMessageText = string.Empty
					}
				},
				AnalyticsContextList = new List<string>
				{
					"googleNoPassFoundError"
				}
			});
		}

		/// <summary>
		/// Mobile payment no-pass error, in the plain acknowledge pattern with no QR content.
		/// </summary>
		public static void ShowMessagePopupViewMobilePaymentCardNoPassFoundError(Action timeOutAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing Mobile Payment Card No Pass Found error message popup");
			ShowModal(new ModalParameters(ModalType.Error)
			{
				TitleText = Resources.mobile_payment_card_no_pass_found_error_title,
				MessageText = Resources.mobile_payment_card_no_pass_found_error_message,
				Button1Text = Resources.got_it_button.ToUpper(),
				TimeOut = GetDefaultMessageTimeOut(),
				Button1Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "ViewMobilePaymentCardNoPassFoundError",
				AnalyticsContextList = new List<string>
				{
					"mobilePaymentCardNoPassFoundError"
				}
			});
		}

		/// <summary>
		/// Title and message come from the caller. No TimeOut and no ActorTag are set.
		/// </summary>
		public static void ShowPerksPassLoginErrorMessage(string title, string message, Action continueAction, Action timeOutAction)
		{
			LogHelper.Instance.Log("Showing Perks Pass login error message");
			ShowModal(new ModalParameters(ModalType.Error)
			{
				TitleText = title,
				MessageText = message,
				Button1Text = Resources.got_it_button.ToUpper(),
				Button1Action = continueAction,
				TimeOutAction = timeOutAction,
				AnalyticsContextList = new List<string>
				{
					"PerksPassLoginErrorMessage"
				}
			});
		}

		public static void ShowPerksPassLoginDialogMessageAndQRCode(Action continueAction, Action timeOutAction)
		{
			LogHelper.Instance.Log("Showing Perks Pass login dialog message and QR code");
			// Uses the same QR resource URL and no-message QR style as the no-pass-found error,
			// with an Informational title style.
			ShowModal(new ModalParameters(ModalType.Informational)
			{
				TitleText = Resources.mobile_pass_login_get_pass_header,
				MessageText = Resources.mobile_pass_login_get_pass_message,
				Button1Text = Resources.got_it_button.ToUpper(),
				TimeOut = GetDefaultMessageTimeOut(30000, "long"),
				Button1Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "PerksPassLoginDialogMessageAndQACode",
				ContentUserControl = new QRCodeDisplayUserControl
				{
					DataContext = new
					{
						QRCodeImage = ServiceLocator.Instance.GetService<IKioskClientService>()?.QRCodeUtilities?.GetQRCodeImage(Resources.mobile_pass_login_qr_code_url, true),
						MessageStyle = WPFFunctions.GetStyle(GetViewUserControl(), "modal_qr_code_display_user_control_no_message_message_style"),
						QRCodeMessageText = string.Empty
					}
				},
				AnalyticsContextList = new List<string>
				{
					"PerksPassLoginDialogMessageAndQRCode"
				}
			});
		}

		/// <summary>
		/// The price is formatted into the buy button label through the resource's format string.
		/// </summary>
		public static void ShowMessagePopupViewDigitalCode(string price, Action backAction, Action buyAction, Action timeOutAction)
		{
			LogHelper.Instance.Log("Showing Digital Code message popup");
			// The embedded digital-code control switches the dock panel to the content style. Its
			// three message lines are supplied as an anonymous DataContext.
			ShowModal(new ModalParameters(ModalType.Dialog)
			{
				TitleText = Resources.digital_code_popup_title,
				MessageText = Resources.digital_code_popup_message,
				Button1Text = Resources.back_uppercase_button,
				Button2Text = string.Format(Resources.digital_code_popup_buy_button, price),
				TimeOut = GetDefaultMessageTimeOut(),
				Button1Action = backAction,
				Button2Action = buyAction,
				TimeOutAction = timeOutAction,
				ActorTag = "ViewDigitalCode",
				ContentUserControl = new DigitalCodePopupUserControl
				{
					DataContext = new
					{
						MessageLine1 = Resources.digital_code_popup_message_line_1,
						MessageLine2 = Resources.digital_code_popup_message_line_2,
						MessageLine3 = Resources.digital_code_popup_message_line_3
					}
				},
				AnalyticsContextList = new List<string>
				{
					"whatdigitalcode_message_view"
				}
			});
		}

		/// <summary>
		/// The caller supplies a prepared QR image. The URL is shown as text below it through the
		/// dialog message format.
		/// </summary>
		public static void ShowQRCodeDialog(BitmapImage qrCodeImage, string url, Action backAction, Action timeOutAction)
		{
			LogHelper.Instance.Log("Showing QR Code message popup");
			// No MessageText, so the message block uses the no-message style. The readable URL
			// appears inside the QR control instead.
			ShowModal(new ModalParameters(ModalType.Informational)
			{
				TitleText = Resources.qr_code_dialog_title,
				Button1Text = Resources.done_button,
				TimeOut = GetDefaultMessageTimeOut(),
				Button1Action = backAction,
				TimeOutAction = timeOutAction,
				ActorTag = "ViewQRCodeDialog",
				ContentUserControl = new QRCodeDisplayUserControl
				{
					DataContext = new
					{
						QRCodeImage = qrCodeImage,
						MessageStyle = WPFFunctions.GetStyle(GetViewUserControl(), "modal_qr_code_display_user_control_message_message_style"),
						QRCodeMessageText = string.Format(Resources.qr_code_dialog_message, url)
					}
				},
				AnalyticsContextList = new List<string>
				{
					"qr_code_dialog_view"
				}
			});
		}

		/// <summary>
		/// The same resource URL is used both to build the QR code and as the readable text, so the
		/// two always match.
		/// </summary>
		public static void ShowForgotPasswordModal(Action timeOutAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing Forgot Password modal");
			// No TimeOut, so the medium default applies. The QR control uses the with-message
			// style, since it shows the URL text.
			ShowModal(new ModalParameters(ModalType.Informational)
			{
				TitleText = Resources.forgot_password_modal_title,
				MessageText = Resources.forgot_password_modal_message,
				Button1Text = Resources.done_button,
				TimeOutAction = timeOutAction,
				Button1Action = continueAction,
				ActorTag = "ForgotPasswordModal",
				ContentUserControl = new QRCodeDisplayUserControl
				{
					DataContext = new
					{
						QRCodeImage = ServiceLocator.Instance.GetService<IKioskClientService>()?.QRCodeUtilities?.GetQRCodeImage(Resources.forgot_password_modal_url, true),
						MessageStyle = WPFFunctions.GetStyle(GetViewUserControl(), "modal_qr_code_display_user_control_message_message_style"),
						QRCodeMessageText = string.Format(Resources.forgot_password_modal_qr_message, Resources.forgot_password_modal_url)
					}
				},
				AnalyticsContextList = new List<string>
				{
					"ForgotPasswordModal"
				}
			});
		}

		/// <summary>
		/// Dialog with back and got-it buttons. The same string is used for ActorTag and analytics
		/// context.
		/// </summary>
		public static void ShowReserveOnlineRentDialog(Action timeOutAction, Action backAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing Reserve Online message popup");
			ShowModal(new ModalParameters(ModalType.Dialog)
			{
				TitleText = Resources.reserve_online_title,
				MessageText = Resources.reserve_online_text,
				Button1Text = Resources.back_button.ToUpper(),
				Button2Text = Resources.got_it_button.ToUpper(),
				TimeOut = GetDefaultMessageTimeOut(),
				Button1Action = backAction,
				Button2Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "ReserveOnlineRentDialog",
				AnalyticsContextList = new List<string>
				{
					"ReserveOnlineRentDialog"
				}
			});
		}

		/// <summary>
		/// The UI culture is set before any Resources lookup, so the strings below load in the
		/// current culture. Moving this call after the initializer would read them in whatever
		/// culture was active before.
		/// </summary>
		public static void ShowMachineFullWarning(Action timeOutAction, Action continueAction)
		{
            OrchestrationService.SetCurrentUICulture();
            LogHelper.Instance.Log("Showing machine full warning");
			ShowModal(new ModalParameters(ModalType.Error)
			{
				TitleText = Resources.machine_full_title,
				MessageText = Resources.machine_full_message,
				Button1Text = Resources.got_it_button.ToUpper(),
				TimeOut = GetDefaultMessageTimeOut(),
				Button1Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "MachineFullWarning",
				AnalyticsContextList = new List<string>
				{
					"machineFullWarning"
				}
			});
		}

		/// <summary>
		/// One upper-cased close button and no TimeOut. ViewName and context share one string.
		/// </summary>
		public static void ShowBrowseMessagePopupLearnMorePopup(Action timeOutAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing Browse Message Popup Learn More Popup");
			ShowModal(new ModalParameters(ModalType.Informational)
			{
				TitleText = Resources.browse_message_popup_learn_more_popup_title,
				MessageText = Resources.browse_message_popup_learn_more_popup_message,
				Button1Text = Resources.close_button.ToUpper(),
				TimeOutAction = timeOutAction,
				Button1Action = continueAction,
				ViewName = "browse_message_popup_learn_more_popup_view",
				AnalyticsContextList = new List<string> { "browse_message_popup_learn_more_popup_view" }
			});
		}

		public static void ShowReservationNotFoundView(Action timeOutAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing ShowReservationNotFoundView");
			// Sets ActorTag, ViewName and context to the same string.
			ShowModal(new ModalParameters(ModalType.Error)
			{
				TitleText = Resources.reservation_not_found_view_title_text,
				MessageText = Resources.reservation_not_found_view_message_text,
				Button1Text = Resources.got_it_button.ToUpper(),
				TimeOut = GetDefaultMessageTimeOut(),
				Button1Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "ShowReservationNotFoundView",
				AnalyticsContextList = new List<string>
				{
					"ShowReservationNotFoundView"
				},
				ViewName = "ShowReservationNotFoundView"
			});
		}

		public static void ShowAuthorizeAtPickupOfflineMessage(Action timeOutAction, Action backAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing ShowAuthorizeAtPickupOfflineMessage");
			// Error type with two buttons: close runs backAction and see-all-movies runs
			// continueAction.
			ShowModal(new ModalParameters(ModalType.Error)
			{
				TitleText = Resources.authorize_at_pickup_offline_header,
				MessageText = Resources.authorize_at_pickup_offline_message,
				Button1Text = Resources.close_button.ToUpper(),
				Button2Text = Resources.see_all_movies_button.ToUpper(),
				TimeOut = GetDefaultMessageTimeOut(),
				Button1Action = backAction,
				Button2Action = continueAction,
				TimeOutAction = timeOutAction,
				ActorTag = "ShowAuthorizeAtPickupOfflineMessage",
				AnalyticsContextList = new List<string>
				{
					"ShowAuthorizeAtPickupOfflineMessage"
				},
				ViewName = "ShowAuthorizeAtPickupOfflineMessage"
			});
		}

		public static void ShowDualInStockLearnMorePopup(Action timeOutAction, Action continueAction)
		{
			LogHelper.Instance.Log("Showing Dual In Stock Learn More Popup");
			// Same layout as the browse learn-more popup, with its own resources and view name.
			ShowModal(new ModalParameters(ModalType.Informational)
			{
				TitleText = Resources.dual_in_stock_learn_more_popup_title,
				MessageText = Resources.dual_in_stock_learn_more_popup_message,
				Button1Text = Resources.close_button.ToUpper(),
				TimeOutAction = timeOutAction,
				Button1Action = continueAction,
				ViewName = "dual_in_stock_learn_more_popup_view",
				AnalyticsContextList = new List<string> { "dual_in_stock_learn_more_popup_view" }
			});
		}

		/// <summary>
		/// Acts only when the message popup is the top view, so a call made after navigation has
		/// moved on does not pop some other view.
		/// </summary>
		public static void HideMessagePopupView(bool popOnly)
		{
			// If no view service is registered, the whole method does nothing.
			IViewService viewService = ServiceLocator.Instance.GetService<IViewService>();
			// The view name compared here is the one ShowMessagePopupView shows.
			if (viewService != null && viewService.Peek() == "message_popup_view")
			{
				// The popup's timer is stopped before going back, so its timeout action cannot
				// fire during or after the view leaves.
				MessagePopupViewStopTimer();
				// popOnly is forwarded unchanged. The first argument is a label string handed to
				// GoBackSafe.
				viewService.GoBackSafe("messageviewmanager:hide()", popOnly);
			}
		}

		/// <summary>
		/// True only when the message popup is the top view. A popup covered by another view
		/// reports false.
		/// </summary>
		public static bool IsMessagePopupViewShowing()
		{
			IViewService viewService = ServiceLocator.Instance.GetService<IViewService>();
			// Uses the same top-of-stack test as HideMessagePopupView, so a missing view service
			// reports false.
			return viewService != null && viewService.Peek() == "message_popup_view";
		}

		/// <summary>
		/// Finds the control through its actor name. If the actor is missing or is a different
		/// element type, nothing happens.
		/// </summary>
		public static void MessagePopupViewStopTimer()
		{
			// Looks the control up by actor name, not through GetViewUserControl.
			IActor actor = ActorFunctions.GetActor("MessagePopupViewUserControl");
			// The type pattern rejects both a null element and an element of another type in one
			// test.
			if (actor != null && actor.WPFFrameworkElement is MessagePopupViewUserControl messagePopupViewUserControl)
			{
				messagePopupViewUserControl.StopTimer();
			}
		}

		/// <summary>
		/// Finds the control through GetViewUserControl, not the actor lookup used for stopping. A
		/// null control makes the call a no-op through the null-conditional.
		/// </summary>
		public static void ReenableTimer()
		{
			((MessagePopupViewUserControl)GetViewUserControl())?.ReenableTimer();
		}

		/// <summary>
		/// Shows the view first, then adds the ActorTag as an analytics event property. A blank tag
		/// adds nothing.
		/// </summary>
		public static void ShowMessagePopupView(ShowMessagePopupViewParameter parameter)
		{
			// The view is requested first, and the tag property is added only after ViewShow
			// returns. A null parameter still reaches ViewShow, and the tag check then skips.
			OrchestrationService.ViewShow("message_popup_view", parameter);
			if (!string.IsNullOrWhiteSpace(parameter?.ActorTag))
			{
				// If AnalyticsService is null, the tag is not recorded.
				BaseViewController.AnalyticsService?.AddEventProperty("ShowMessageActorTag", parameter.ActorTag);
			}
		}

		public static void ShowCriticalErrorView(ShowMessagePopupViewParameter parameter)
		{
			// Unlike ShowMessagePopupView, this adds no ShowMessageActorTag property.
			OrchestrationService.ShowCriticalErrorView("message_popup_view", parameter);
		}

		/// <summary>
		/// Clears the dim background as the view leaves. Only a control whose DataContext is a
		/// MessagePopupViewModel is changed.
		/// </summary>
		public static void LeaveMessagePopupView(IViewFrameInstance viewFrameInstance)
		{
			// The control is looked up by the leaving frame's id, not as the current view user
			// control.
			MessagePopupViewUserControl messagePopupViewUserControl = (MessagePopupViewUserControl)BaseViewController.GetViewUserControl(viewFrameInstance.Id);
			if (messagePopupViewUserControl != null && messagePopupViewUserControl.DataContext is MessagePopupViewModel messagePopupViewModel)
			{
				// Reverses the 0.6 background opacity set in ConfigureMessagePopupView.
				messagePopupViewModel.BackgroundOpacity = 0.0;
			}
		}

		/// <summary>
		/// Builds the view model from the parameter when the view is configured. If the user
		/// control cannot be found, it returns without configuring anything.
		/// </summary>
		public static void ConfigureMessagePopupView(ShowMessagePopupViewParameter parameters)
		{
			// A default Thickness is all zeros. It is used below to detect "no margin given".
			Thickness zeroThickness = default(Thickness);
			// Takes the current view user control. No frame id is passed, unlike
			// LeaveMessagePopupView.
			MessagePopupViewUserControl messagePopupViewUserControl = (MessagePopupViewUserControl)BaseViewController.GetViewUserControl();
			if (messagePopupViewUserControl == null)
			{
				return;
			}
			// Each null style key falls back to a "message_popup_dialog" default. ShowModal
			// supplies non-null keys for all but the floating button grid, so for its modals only
			// that fallback is used. In zero-touch mode both buttons are collapsed and TimeOut is
			// forced to 10000, so the popup can only close through its timeout.
			MessagePopupViewModel viewModel = new MessagePopupViewModel
			{
				Title = parameters.TitleText,
				Message = parameters.MessageText,
				BackgroundOpacity = 0.6,
				TitleStyle = WPFFunctions.GetStyle(messagePopupViewUserControl, parameters.TitleStyle ?? "message_popup_dialog_title_style"),
				MessageStyle = WPFFunctions.GetStyle(messagePopupViewUserControl, parameters.MessageStyle ?? "message_popup_dialog_mesg_style"),
				Button1Text = parameters.Button1Text,
				Button1TextStyle = WPFFunctions.GetStyle(messagePopupViewUserControl, parameters.Button1TextStyle ?? "button1_text_style"),
				Button1Style = WPFFunctions.GetStyle(messagePopupViewUserControl, parameters.Button1Style ?? "button1_style"),
				Button1Visibility = ((Session.Session.Instance.IsInZeroTouchMode || string.IsNullOrEmpty(parameters.Button1Text)) ? Visibility.Collapsed : Visibility.Visible),
				Button2Text = parameters.Button2Text,
				Button2TextStyle = WPFFunctions.GetStyle(messagePopupViewUserControl, parameters.Button2TextStyle ?? "button2_text_style"),
				Button2Style = WPFFunctions.GetStyle(messagePopupViewUserControl, parameters.Button2Style ?? "button2_style"),
				ButtonGridStyle = WPFFunctions.GetStyle(messagePopupViewUserControl, parameters.ButtonGridStyle ?? "message_popup_dialog_button_grid_style"),
				Button2Visibility = ((Session.Session.Instance.IsInZeroTouchMode || string.IsNullOrEmpty(parameters.Button2Text)) ? Visibility.Collapsed : Visibility.Visible),
				InnerGridStyle = WPFFunctions.GetStyle(messagePopupViewUserControl, parameters.InnerGridStyle),
				FloatingButtonGridStyle = WPFFunctions.GetStyle(messagePopupViewUserControl, parameters.FloatingButtonGridStyle ?? "message_popup_dialog_floating_button_grid_style"),
				MessageDockPanelStyle = WPFFunctions.GetStyle(messagePopupViewUserControl, parameters.MessageDockPanelStyle ?? "message_popup_dialog_message_dock_panel_style"),
				TimeOut = (Session.Session.Instance.IsInZeroTouchMode ? 10000 : parameters.Timeout),
				OnButton1Clicked = delegate
				{
					// The button press is recorded before the action runs, so the event is logged
					// even if the action navigates away or throws.
					BaseViewController.AnalyticsService?.AddButtonPressEvent("MessagePopupButton1", parameters.Button1Text);
					// A null action is tolerated. The button press has already been recorded.
					parameters.Button1Action?.Invoke();
				},
				OnButton2Clicked = delegate
				{
					// Same order as button 1: record the press, then run the action if one is set.
					BaseViewController.AnalyticsService?.AddButtonPressEvent("MessagePopupButton2", parameters.Button2Text);
					parameters.Button2Action?.Invoke();
				},
				OnTimeOut = parameters.TimeOutAction,
				ContentUserControl = parameters.ContentUserControl,
				BorderBrushColor = (string.IsNullOrEmpty(parameters.BorderBrushColor) ? "#E42045" : parameters.BorderBrushColor),
				MainGridMargin = (parameters.MainGridMargin.Equals(zeroThickness) ? new Thickness(128.0, 96.0, 128.0, 96.0) : parameters.MainGridMargin),
				FixedSizeGridVisibility = (parameters.IsAutoSized ? Visibility.Collapsed : Visibility.Visible),
				AutoSizedGridVisibility = (parameters.IsAutoSized ? Visibility.Visible : Visibility.Collapsed),
				ButtonGridSeparatorLineVisibility = parameters.ButtonGridSeparatorLineVisibility
			};
			// The DataContext is assigned before TTS and countdown setup, because the speech
			// callback and GetViewModel read the view model back through the control.
			messagePopupViewUserControl.DataContext = viewModel;
			// Logs the raw title and message, including null or blank values.
			LogHelper.Instance.Log("Setting MessagePopupView: Title:{0} Message:{1}", parameters.TitleText, parameters.MessageText);
			// Called for every configured popup. ConfigureTTS itself decides whether anything is
			// wired.
			ConfigureTTS(viewModel);
			// The countdown is only shown in zero-touch mode. Otherwise its text is cleared and
			// its grid is hidden but still takes up layout space.
			if (Session.Session.Instance.IsInZeroTouchMode)
			{
				// In zero-touch mode TimeOut is 10000, so the countdown starts at "0:10".
				ConfigureCountdownTimer(viewModel);
			}
			else
			{
				// Clearing the text keeps any previous countdown value from showing.
				viewModel.CountdownTimerText = string.Empty;
				viewModel.CountdownTimerGridVisibility = Visibility.Hidden;
			}
		}

		/// <summary>
		/// TTS is only hooked up when the service exists and is enabled. The speech control reads
		/// the view model lazily through GetViewModel, so it sees the DataContext current at
		/// speaking time.
		/// </summary>
		private static void ConfigureTTS(MessagePopupViewModel viewModel)
		{
			// A missing service or disabled TTS leaves OnGetSpeechControl as the view model's
			// initial value.
			ITextToSpeechService textToSpeechService = ServiceLocator.Instance.GetService<ITextToSpeechService>();
			if (textToSpeechService != null && textToSpeechService.TTSEnabled)
			{
				// GetViewModel is passed as a method group, so the view model is looked up each
				// time a speech control is requested.
				viewModel.OnGetSpeechControl = () => MessagePopupViewTextToSpeech.GetSpeechControl(GetViewModel);
			}
		}

		/// <summary>
		/// Runs only for a positive timeout. With zero or less, the countdown text and visibility
		/// are left as they were.
		/// </summary>
		private static void ConfigureCountdownTimer(MessagePopupViewModel messagePopupViewModel)
		{
			// When called from ConfigureMessagePopupView in zero-touch mode, TimeOut is always
			// 10000, so this test passes.
			if (messagePopupViewModel.TimeOut > 0)
			{
				// Whole seconds, truncated. For example, 10000 ms gives 10, and 10500 ms also
				// gives 10.
				int secondsRemaining = messagePopupViewModel.TimeOut / 1000;
				// The custom format "0:00" treats ':' as a literal between digit places. 10 shows
				// as "0:10" and 5 as "0:05". This only reads as minutes:seconds while the value
				// stays below 60.
				messagePopupViewModel.CountdownTimerText = secondsRemaining.ToString("0:00");
				messagePopupViewModel.CountdownTimerGridVisibility = Visibility.Visible;
				// Looked up once. The tick delegate captures this reference to stop and remove the
				// timer later.
				ITimerService timerService = ServiceLocator.Instance.GetService<ITimerService>();
				// Ticks every 1000 ms after a 1000 ms delay. The lambda captures secondsRemaining,
				// so each tick decrements the same variable.
				ITimer obj = timerService?.CreateTimer("MessagePopupCountdownTimer", 1000, 1000, delegate
				{
					// The value is decremented before display, so the first tick after "0:10"
					// shows "0:09".
					messagePopupViewModel.CountdownTimerText = ((--secondsRemaining).ToString("0:00"));
					// The timer stops and is removed once the value reaches 1, so "0:01" is the
					// last text shown and "0:00" never appears. The timer is found again by its
					// fixed name for this.
					if (secondsRemaining <= 1)
					{
						// Stop and removal go through the fixed timer name. If no timer is
						// registered under it, both calls do nothing through the
						// null-conditionals.
						timerService?.GetTimer("MessagePopupCountdownTimer")?.Stop();
						// Removing the timer by name frees that name for the next popup's
						// countdown.
						timerService?.RemoveTimer("MessagePopupCountdownTimer");
					}
				});
				// If there is no timer service, no timer is created, and the starting text stays
				// frozen.
				obj?.Start();
			}
		}

		/// <summary>
		/// Returns null when the view control is missing or its DataContext is not a
		/// MessagePopupViewModel.
		/// </summary>
		private static MessagePopupViewModel GetViewModel()
		{
			// Reads the current view user control each time, so a later popup's view model is
			// returned once it replaces the earlier one.
			FrameworkElement viewUserControl = BaseViewController.GetViewUserControl();
			if (viewUserControl != null)
			{
				// The as-cast returns null for any other DataContext type, with no exception.
				return viewUserControl.DataContext as MessagePopupViewModel;
			}
			return null;
		}

		/// <summary>
		/// The medium default, with a 15000 ms fallback.
		/// </summary>
		private static int GetDefaultMessageTimeOut()
		{
			// Used when ModalParameters.TimeOut is null, and by the Show methods that ask for the
			// medium value explicitly.
			return GetDefaultMessageTimeOut(15000, "medium");
		}

		/// <summary>
		/// The timeout comes from OrchestrationService by type name ("short", "medium", "long").
		/// defaultTimeout is only the fallback handed to it, so the actual value may differ from
		/// the number passed here.
		/// </summary>
		private static int GetDefaultMessageTimeOut(int defaultTimeout, string timeoutType)
		{
			// The type name and fallback are passed in reverse order to TTSGetTimeout. The return
			// value is used directly as milliseconds.
			return OrchestrationService.TTSGetTimeout(timeoutType, defaultTimeout);
		}
	}
}
