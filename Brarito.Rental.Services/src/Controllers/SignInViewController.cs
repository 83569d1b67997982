/*
 * Drives the sign-in screen. It fills a SignInViewModel with text, images and routed commands
 * chosen by sign-up type, and when nobody is signed in and mobile pass login is available, it
 * starts a contactless VAS card read in the background. Button commands stop the idle timer, log
 * an analytics event and move to email, phone, sign-up, info, terms or the swipe view. Reads that
 * finish, whether from the background read or from the swipe view's immediate action, go through
 * AfterVASCardReadAction, which reports analytics and then starts login or shows an error. Two
 * static fields are shared: the current read job, used to drop completions from other requests,
 * and a reset event that CancelVas waits on.
 */
#nullable enable
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using DeviceService.ComponentModel;
using DeviceService.ComponentModel.Commands;
using DeviceService.ComponentModel.Requests;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.ComponentModel.TrackData;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Accounts;
using Brarito.Rental.Model.Analytics;
using Brarito.Rental.Model.Personalization;
using Brarito.Rental.Services.Configuration;
using Brarito.Rental.Services.Personalization;
using Brarito.Rental.UI;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Views;
using Brarito.Core;

namespace Brarito.Rental.Services.Controllers
{
    /// <summary>
    /// The sign in view controller
    /// </summary>
    public class SignInViewController : BaseViewController
    {
        /// <summary>
        /// The name the view is shown by.
        /// </summary>
        public const string ViewName = "sign_in_view";

        /// <summary>
        /// Set by OnCardReadStarting and compared with each completion's RequestId; null until the
        /// first read starts.
        /// </summary>
        private static IReadCardJob? _currentReadCardJob = null;
        /// <summary>
        /// Starts signalled so CancelVas returns at once when no read was ever started; ReadVas
        /// resets it and OnVasReadComplete sets it again.
        /// </summary>
        private static readonly ManualResetEvent _cardReadComplete = new ManualResetEvent(true);

        /// <summary>
        /// Configure/load the sign in view
        /// </summary>
        /// <param name="signInViewParameters">The sign in view parameters</param>
        public static void ConfigureSignInView(SignInViewParameters signInViewParameters)
        {
            // The idle timer starts before the container check, so it runs even when no view
            // container is found.
            StartIdleTimer();

            var viewContainer = GetViewUserControl();
            if (viewContainer != null)
            {
                OrchestrationService.SetCurrentUICulture();

                var signInViewModel = new SignInViewModel();
                // Perks picks the perks logo, style and header text; every other sign-up type,
                // BraritoPlus included, gets the Brarito versions.
                var headerImageName = signInViewParameters.SignUpType == SignUpType.Perks ? "perks-white-logo.png" : "logoWhite2_icon.png";
                signInViewModel.HeaderImage = new BitmapImage(new Uri("pack://Application:,,,/Brarito.Rental.UI;component/Assets/Images/" + headerImageName));
                var headerImageStyleKey = signInViewParameters.SignUpType == SignUpType.Perks ? "sign_in_up_perks_header_image" : "sign_in_up_brarito_header_image";
                signInViewModel.HeaderImageStyle = WPFFunctions.GetStyle(viewContainer, headerImageStyleKey);
                signInViewModel.HeaderLabelText = signInViewParameters.SignUpType == SignUpType.Perks ? UI.Properties.Resources.sign_in_header_text : UI.Properties.Resources.sign_in_brarito_plus_header_text;
                signInViewModel.AlreadyMemberText = UI.Properties.Resources.sign_in_already_member_text;
                signInViewModel.SignInLabelText = UI.Properties.Resources.sign_in;
                signInViewModel.EmailAndPasswordButtonText = UI.Properties.Resources.sign_in_email_and_password_button_text;
                signInViewModel.PhoneAndPinButtonText = UI.Properties.Resources.sign_in_phone_and_pin_button_text;
                // For Perks the message is hidden and the bullets, info button and legal text are
                // shown; for other types it is the reverse, with legal text null.
                signInViewModel.MessageTextVisibility = signInViewParameters.SignUpType == SignUpType.Perks ? Visibility.Collapsed : Visibility.Visible;
                signInViewModel.MessageText = UI.Properties.Resources.sign_in_brarito_plus_message_text;
                // The trademark symbol is left empty only for BraritoPlus. Every other type,
                // including Perks, shows it.
                signInViewModel.RegisteredTrademarkSymbol = signInViewParameters.SignUpType == SignUpType.BraritoPlus ? string.Empty : UI.Properties.Resources.registered_trademark_symbol;
                signInViewModel.BulletVisibility = signInViewParameters.SignUpType == SignUpType.Perks ? Visibility.Visible : Visibility.Collapsed;

                // One setting picks both the first bullet and the Perks legal text, so the updated
                // points wording appears in both places or in neither.
                var bDisplayUpdatedPerksPoints = Configuration.Configuration.Instance.KioskSession.MarketingGeneral.DisplayUpdatedPerksPoints;
                signInViewModel.Bullet1Text = bDisplayUpdatedPerksPoints ? UI.Properties.Resources.sign_in_point_one_text_updated : UI.Properties.Resources.sign_in_point_one_text;
                signInViewModel.Bullet2Text = UI.Properties.Resources.sign_in_point_two_text;
                signInViewModel.Bullet3Text = UI.Properties.Resources.sign_in_point_three_text;
                signInViewModel.CancelButtonText = UI.Properties.Resources.sign_in_cancel_button_text;
                signInViewModel.BottomMessageText = UI.Properties.Resources.sign_in_bottom_message_text;
                signInViewModel.LegalText = signInViewParameters.SignUpType == SignUpType.Perks ?
                    (bDisplayUpdatedPerksPoints ? UI.Properties.Resources.sign_in_legal_text_updated : UI.Properties.Resources.sign_in_legal_text) : null;
                signInViewModel.SignUpButtonText = UI.Properties.Resources.button_sign_up;
                signInViewModel.InfoButtonText = UI.Properties.Resources.sign_up_info_button_text;
                signInViewModel.InfoButtonVisibility = signInViewParameters.SignUpType == SignUpType.Perks ? Visibility.Visible : Visibility.Collapsed;
                signInViewModel.TermsButtonText = UI.Properties.Resources.terms_link_text;
                // The privacy notice text is set only when a privacy notice document is
                // configured, and is null otherwise.
                signInViewModel.PrivacyText = string.IsNullOrEmpty(Configuration.Configuration.Instance.CAPrivacyNoticeDocument) ? null : UI.Properties.Resources.privacy_notice_text;
                signInViewModel.MobileSignInButtonText = UI.Properties.Resources.sign_in_mobile_button_text;
                signInViewModel.MobileMessageText = UI.Properties.Resources.sign_in_mobile_message_text;
                // PerksPassEnabled is read once here, so later changes in configuration or device
                // support show only when the view is configured again.
                signInViewModel.MobileSignInEnabled = PerksPassEnabled;
                signInViewModel.ButtonTextStyle = WPFFunctions.GetStyle(viewContainer, "font_montserrat_extrabold_20");
                // The lambdas capture signInViewParameters, so the button handlers act on the
                // parameters this view was configured with.
                signInViewModel.EmailAndPasswordButtonCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), () => EmailAndPasswordButtonClicked(signInViewParameters));
                signInViewModel.PhoneAndPinButtonCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), () => PhoneAndPinButtonClicked(signInViewParameters));
                signInViewModel.CancelButtonCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), CancelButtonClicked);
                signInViewModel.SignUpButtonCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), () => SignUpButtonAction(signInViewParameters));
                signInViewModel.InfoButtonCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), InfoButtonAction);
                signInViewModel.TermsButtonCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), TermsButtonAction);
                signInViewModel.MobileSignInButtonCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), MobileSignInButtonAction);
                ConfigureTTS(signInViewModel);

                viewContainer.DataContext = signInViewModel;

                // The background read starts only after the model is bound and only when no
                // customer is signed in.
                if (!PersonalizationFunctions.IsSignedIn)
                {
                    ReadVas();
                }
            }
        }

        /// <summary>
        /// Leave the sign in view
        /// </summary>
        public static void LeaveView()
        {
            // Stops any running read with reason PoweredDown and blocks until its completion
            // callback arrives or the wait in CancelVas times out.
            CancelVas(CancelReason.PoweredDown);
        }

        /// <summary>
        /// Opens the swipe view for mobile pass login without the sign-in screen; cancelling it
        /// unwinds to browse_view, not to sign_in_view.
        /// </summary>
        public static void MobileSignInZeroTouchSwipeAction()
        {
            StopIdleTimer();
            SwipeViewController.SetSwipeViewParameters2(ZeroTouchSwipeViewCancel, SwipeViewContinue, SwipeViewType.MobilePerksPassLogin, VASOnlyCardReadImmediateAction);
            DisplayView("swipe_view");
        }


        /// <summary>
        /// True only when contactless and perks pass are both enabled in configuration and a
        /// registered device service client helper reports VAS support; otherwise false.
        /// </summary>
        private static bool PerksPassEnabled
        {
            get
            {
                var deviceServiceClientHelper = ServiceLocator.Instance.GetService<IDeviceServiceClientHelper>();
                if (Configuration.Configuration.Instance.KioskSession.DeviceService.ContactlessEnabled && Configuration.Configuration.Instance.PerksPassEnabled)
                {
                    if (deviceServiceClientHelper == null)
                        return false;
                    return deviceServiceClientHelper.SupportsVas;
                }
                return false;
            }
        }


        private static void TermsButtonAction()
        {
            HelpViewController.ShowTermsAndConditions();
        }


        /// <summary>
        /// Reads the model from the current container's DataContext, giving null when the container
        /// is missing or bound to another model type.
        /// </summary>
        private static SignInViewModel? GetSignInViewModel()
        {
            var viewContainer = GetViewUserControl();
            return viewContainer?.DataContext as SignInViewModel;
        }

        /// <summary>
        /// Speech is wired only when a text-to-speech service is registered and enabled; passing
        /// GetSignInViewModel means the model is looked up when speech is requested, not captured
        /// now.
        /// </summary>
        private static void ConfigureTTS(SignInViewModel signInViewModel)
        {
            var tts = ServiceLocator.Instance.GetService<ITextToSpeechService>();

            if (tts != null && tts.TTSEnabled)
            {
                signInViewModel.OnGetSpeechControl = () => SignInViewTextToSpeech.GetSpeechControl(GetSignInViewModel);
            }
        }

        private static void EmailAndPasswordButtonClicked(SignInViewParameters signInViewParameters)
        {
            StopIdleTimer();
            AnalyticsService?.AddButtonPressEvent("SignInEmail");
            // For Perks the view first goes back with ViewGoBackSafe before email login is shown;
            // other types open the login on top of the sign-in view.
            if (signInViewParameters.SignUpType == SignUpType.Perks)
            {
                OrchestrationService.ViewGoBackSafe("SignInViewController email sign in", true);
            }
            PersonalizationFunctions.ShowEmailLogin(SignInCancelButtonTypes.Cancel, signInViewParameters?.AfterSignInAction);
        }


        private static void PhoneAndPinButtonClicked(SignInViewParameters signInViewParameters)
        {
            StopIdleTimer();
            AnalyticsService?.AddButtonPressEvent("SignInPhone");
            // Same flow as the email button, but it opens phone number login.
            if (signInViewParameters.SignUpType == SignUpType.Perks)
            {
                OrchestrationService.ViewGoBackSafe("SignInViewController phone sign in", true);
            }
            PersonalizationFunctions.ShowPhoneNumberLogin(SignInCancelButtonTypes.Cancel, signInViewParameters?.AfterSignInAction);
        }


        private static void CancelButtonClicked()
        {
            StopIdleTimer();
            AnalyticsService?.AddButtonPressEvent("SignInCancel");
            // Cancel passes false as the second argument, where the Perks sign-in paths pass true.
            OrchestrationService.ViewGoBackSafe("SignInViewController cancel", false);
        }


        private static void SignUpButtonAction(SignInViewParameters signInViewParameters)
        {
            StopIdleTimer();
            // The UI culture is set again before the caller's SignUpAction runs.
            OrchestrationService.SetCurrentUICulture();
            AnalyticsService?.AddButtonPressEvent("SignUp");
            signInViewParameters?.SignUpAction();
        }


        private static void InfoButtonAction()
        {
            StopIdleTimer();
            AnalyticsService?.AddButtonPressEvent("SignUpInfo");
            OrchestrationService.ViewShow("perks_signup_info_popup_view");
        }


        private static void MobileSignInButtonAction()
        {
            StopIdleTimer();
            AnalyticsService?.AddButtonPressEvent("MobilePerksPass");

            // Cancelling from this path unwinds to sign_in_view; read results come back through
            // VASOnlyCardReadImmediateAction, the fourth argument.
            SwipeViewController.SetSwipeViewParameters2(SwipeViewCancel, SwipeViewContinue, SwipeViewType.MobilePerksPassLogin, VASOnlyCardReadImmediateAction);
            DisplayView("swipe_view");
        }


        /// <summary>
        /// Passed as the continue action, but it takes no action.
        /// </summary>
        private static void SwipeViewContinue()
        {
        }


        private static void SwipeViewCancel()
        {
            OrchestrationService.UnwindToSafe("sign_in_view", false, "perks_pass_login:swipe_view_cancel_func");
        }

        private static void ZeroTouchSwipeViewCancel()
        {
            OrchestrationService.UnwindToSafe("browse_view", false, "perks_pass_login:zero_touch_swipe_view_cancel_func");
        }

        /// <summary>
        /// Does nothing unless perks pass is enabled and the track data service also implements
        /// IDeviceServiceTrackDataService.
        /// </summary>
        private static void ReadVas()
        {
            if (PerksPassEnabled)
            {
                if (ServiceLocator.Instance.GetService<ITrackDataService>() is IDeviceServiceTrackDataService trackDataService)
                {
                    // Reset before the read starts, so CancelVas waits for this read's completion
                    // callback.
                    _cardReadComplete.Reset();
                    var requestInfo = new CardReadRequestInfo
                    {
                        Timeout = 60000,
                        IsZeroTouchRead = false,
                        InputType = DeviceInputType.MobilePinpad4DigitOr8DigitPin,
                        VasMode = VasMode.Swipe,
                        SessionId = RentalShoppingCartService?.CurrentRentalShoppingCart.ShoppingSessionId ?? Guid.Empty
                    };
                    // OnCardReadStarting records the job, OnCardReadCustomerInputStart only logs,
                    // and OnVasReadComplete handles the result.
                    trackDataService.StartCardRead(requestInfo, OnCardReadStarting, OnCardReadCustomerInputStart, OnVasReadComplete);
                }
            }
        }

        private static void OnCardReadStarting(IReadCardJob rcj)
        {
            _currentReadCardJob = rcj;
            LogHelper.Instance.Log("Vas Read Starting RequestId: {0}", rcj?.RequestId);
        }

        private static void OnCardReadCustomerInputStart(Guid requestId)
        {
            LogHelper.Instance.Log("Vas Read Input Starting - RequestId {0}", requestId);
        }

        private static void OnVasReadComplete(
            CardReadRequestInfo request,
            CardReadCompleteDetails details)
        {
            // Set before the request-id check, so even a skipped completion releases a waiting
            // CancelVas.
            _cardReadComplete.Set();
            // 3005 - prevent mismatch read complete requestid processing
            if (_currentReadCardJob?.RequestId != details?.RequestId &&
                details?.RequestId != null)
            {
                BaseViewController.Log(
                    $"OnVasReadComplete has mismatch in current request ids skip processing read complete - Current: {_currentReadCardJob?.RequestId}, Received: {details?.RequestId}", "");
                return;
            }

            AfterVASCardReadAction(request, details);
        }

        /// <summary>Handle Zero Touch Card Read Immediate Action</summary>
        /// <param name="request">request info</param>
        /// <param name="details">details about read</param>
        /// <param name="swipeContinueAction">swipe continue action</param>
        private static void VASOnlyCardReadImmediateAction(
            CardReadRequestInfo request,
            CardReadCompleteDetails details,
            Action swipeContinueAction)
        {
            // swipeContinueAction is not invoked; the read goes straight to the shared handler.
            AfterVASCardReadAction(request, details);
        }


        private static void AfterVASCardReadAction(
            CardReadRequestInfo request,
            CardReadCompleteDetails details)
        {
            // Report analytics
            var cardReadEvent = new CardReadEvent(details?.TrackData);
            // A read is valid only if it succeeded and carried VAS data; the action is continue
            // when valid, read_cancelled on a cancelled status, and bad_swipe_action otherwise, so
            // a successful read without VAS counts as bad_swipe_action.
            var readSuccess = details?.Success ?? false;
            cardReadEvent.CardReadValid = readSuccess && (details?.TrackData?.HasVas ?? false);
            var bIsCancelled = details?.TrackData?.ReadStatus == ResponseStatus.Cancelled;
            cardReadEvent.Action = cardReadEvent.CardReadValid ? "continue" : bIsCancelled ? "read_cancelled" : "bad_swipe_action";
            ServiceLocator.Instance?.GetService<IAnalyticsService>()?.AddViewEvent(cardReadEvent);

            if (readSuccess && (details?.TrackData?.HasVas ?? false))
            {
                // Login is queued on the view service's UITaskScheduler rather than run inline,
                // and the return that follows skips the error handling below.
                Task.Factory.StartNew(() =>
                    {
                        PersonalizationFunctions.StartLoginProcess(
                        vasIdentifier: details.VasData,
                        walletType: details.TrackData.WalletType,
                        afterLoginAction: (loginType, loginResult) => afterMobilePassLoginAction(loginType, loginResult)
                    );
                },
                    CancellationToken.None, TaskCreationOptions.None, GetViewService()?.UITaskScheduler!);

                return;
            }

            // An error, cancelled or null status, or a READERDISCONNECT error, ends with a log
            // entry and no error screen; only other failures reach the login error.
            if ((details?.TrackData?.ReadStatus == ResponseStatus.Error) ||
                (details?.TrackData?.ReadStatus == ResponseStatus.Cancelled) ||
                (details?.TrackData?.ReadStatus == ResponseStatus.Null) ||
                (details?.TrackData?.Errors?.Any(x => string.Compare(x.Description, "READERDISCONNECT") == 0) ?? false))
            {
                LogHelper.Instance.Log($"Card Read Not successful.  ReadStatus = {details?.TrackData?.ReadStatus}");
                return;
            }

            // The default is the card read error, replaced by the Google Pay error when the track
            // data reports a Google wallet without VAS.
            var kioskLoginResponseError = KioskLoginResponseErrors.PerksPassCardReadError;

            bool bWalletTypeIsGoogleAndNotVas =
                details?.TrackData is not null
                && details.TrackData.WalletTypeIsGoogleAndNotVas();

            if (bWalletTypeIsGoogleAndNotVas)
            {
                kioskLoginResponseError = KioskLoginResponseErrors.GooglePayNotSupportedError;
            }

            PersonalizationFunctions.ShowPerksPassLoginError(
                new LoginResult
                {
                    KioskLoginResponseError = kioskLoginResponseError
                }
            );
        }


        /// <summary>
        /// A successful result shows the thanks view with DelaySeconds set to 3; a null or failed
        /// result shows the perks pass login error.
        /// </summary>
        private static void afterMobilePassLoginAction(LoginType loginType, ILoginResult loginResult)
        {
            if (loginResult is not null && loginResult.Success)
            {
                OrchestrationService.ViewShow("sign_in_thanks_view", new SignInThanksViewParameters
                {
                    DelaySeconds = 3,
                    EmailAddress = loginResult.PersonalizationSession.LoginEmailAddress,
                    ContinueAction = () =>
                    {
                        // The sign_in_view frame is looked up when the thanks view continues; its
                        // parameters choose the BraritoPlus handler, and any other type or a
                        // missing frame uses the regular one.
                        var viewHostId = GetViewService()?.PeekViewFrameByName("sign_in_view", out var _);
                        var signInViewParameters = viewHostId?.Parameter as SignInViewParameters;
                        if (signInViewParameters?.SignUpType == SignUpType.BraritoPlus)
                        {
                            PersonalizationFunctions.AfterBraritoPlusSignInAction(loginType, loginResult);
                        }
                        else
                        {
                            PersonalizationFunctions.AfterRegularSignInAction(loginType, loginResult);
                        }
                    }
                });
            }
            else
            {
                PersonalizationFunctions.ShowPerksPassLoginError(loginResult);
            }
        }


        private static void DisplayView(string viewName, object? parameters = null)
        {
            // ViewShow is wrapped in ThreadSafeHostUpdate rather than called directly, since it is
            // reached from button handlers as well as from read callbacks.
            ServiceLocator.Instance.GetService<IEngineApplication>().ThreadSafeHostUpdate(new MethodInvoker(() =>
            {
                OrchestrationService.ViewShow(viewName, parameters);
            }));
        }

        private static void CancelVas(CancelReason cancelReason)
        {
            ServiceLocator.Instance.GetService<ITrackDataService>()?.StopCardRead(cancelReason);
            // Waits at most 3000 ms for OnVasReadComplete to set the event; the result is ignored,
            // so a timeout still lets the view be left.
            _cardReadComplete.WaitOne(3000);
        }
    }
}
