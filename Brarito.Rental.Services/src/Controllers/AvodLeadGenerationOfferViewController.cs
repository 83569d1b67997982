/*
 * Drives a kiosk offer screen that asks the customer to sign up by email or to scan a QR code, and
 * leaves it through a continue action the caller supplies. ConfigureAvodLeadGenerationOfferView
 * starts a 40-second timer, builds the view model from the parameters, and stores the email
 * address, opt-in status and continue action in static fields that every later handler reads. The
 * email path opts in directly when an address is already known. Otherwise it shows a keyboard,
 * confirms the typed address through the marketing service, then opts in and shows the
 * confirmation view. LeaveAvodLeadGenerationOfferView stops and removes the named timer, so the
 * timer cannot fire the continue action after the view is gone.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskClientService;
using Brarito.Rental.Model.Personalization;
using Brarito.Rental.Services.Configuration;
using Brarito.Rental.Services.Session;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using Brarito.Rental.UI.Views;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Brarito.Rental.Services.Controllers
{
    public class AvodLeadGenerationOfferViewController : BaseViewController
    {
        #region Fields
        /// <summary>
        /// Null or empty means no address is known. In that case the email button opens the
        /// keyboard path and the QR code panel is shown. Because the field is static, each
        /// configuration overwrites it, and the keyboard's continue step overwrites it again.
        /// </summary>
        private static string _emailAddress;
        /// <summary>
        /// Starts as the parameter's status, or Unknown when the parameters or status are null.
        /// After a typed address is confirmed it is replaced by the result's ConfirmationStatus,
        /// and that value is then sent with the opt-in.
        /// </summary>
        private static OptInConfirmationStatus _optInConfirmationStatus;
        /// <summary>
        /// Serves as the exit from every branch: timeout, No, keyboard cancel, failed confirmation,
        /// a missing address, and the confirmation view it is passed on to. When it is null those
        /// exits do nothing.
        /// </summary>
        private static Action _continueAction;
        #endregion Fields

        #region Methods
        public static void ConfigureAvodLeadGenerationOfferView(AvodLeadGenerationOfferViewParameters avodLeadGenerationOfferViewParameters)
        {
            // The timer starts before the control is checked, so it runs even when no view control
            // is found.
            CreateAndStartTimer();
            FrameworkElement viewUserControl = GetViewUserControl();
            if (viewUserControl != null)
            {
                AvodLeadGenerationOfferViewModel avodLeadGenerationOfferViewModel = new AvodLeadGenerationOfferViewModel();
                // The marketing flag EnableAvodLeadGenerationOfferWithBoxArt chooses between the
                // two packed background images.
                avodLeadGenerationOfferViewModel.GridBackgroundImageSource = Configuration.Configuration.Instance.KioskSession.MarketingGeneral.EnableAvodLeadGenerationOfferWithBoxArt ? "pack://Application:,,,/Brarito.Rental.UI;component/Assets/Images/avod-lead-generation-offer-background-with-box-art.png" : "pack://Application:,,,/Brarito.Rental.UI;component/Assets/Images/avod-lead-generation-offer-background-without-box-art.png";

                _emailAddress = avodLeadGenerationOfferViewParameters?.EmailAddress;
                _optInConfirmationStatus = avodLeadGenerationOfferViewParameters?.OptInConfirmationStatus ?? OptInConfirmationStatus.Unknown;

                avodLeadGenerationOfferViewModel.EmailText = !string.IsNullOrEmpty(_emailAddress) ? string.Format(Resources.avod_lead_generation_has_email_text, _emailAddress) : Resources.avod_lead_generation_no_email_text;
                // A status of No hides the email message. The next line also uses the "not now"
                // label in place of "no thanks".
                avodLeadGenerationOfferViewModel.EmailMessageTextVisibility = _optInConfirmationStatus == OptInConfirmationStatus.No ? Visibility.Collapsed : Visibility.Visible;
                avodLeadGenerationOfferViewModel.NoButtonText = _optInConfirmationStatus == OptInConfirmationStatus.No ? Resources.not_now_button.ToUpper() : Resources.no_thanks_button.ToUpper();
                // The QR code panel appears only when no address is known, which is when the email
                // button would open the keyboard.
                avodLeadGenerationOfferViewModel.QRCodeStackPanelVisibility = !string.IsNullOrEmpty(_emailAddress) ? Visibility.Collapsed : Visibility.Visible;

                _continueAction = avodLeadGenerationOfferViewParameters?.ContinueAction;

                // A new view model is created on each call, so these static handlers are attached
                // once per shown view.
                avodLeadGenerationOfferViewModel.OnNoButtonClicked += AvodLeadGenerationOfferViewModel_OnNoButtonClicked;
                avodLeadGenerationOfferViewModel.OnEmailButtonClicked += AvodLeadGenerationOfferViewModel_OnEmailButtonClicked;
                avodLeadGenerationOfferViewModel.OnQRCodeButtonClicked += AvodLeadGenerationOfferViewModel_OnQRCodeButtonClicked;

                viewUserControl.DataContext = avodLeadGenerationOfferViewModel;
            }
        }

        public static void LeaveAvodLeadGenerationOfferView()
        {
            StopAndRemoveTimer();
        }

        private static void CreateAndStartTimer()
        {
            // Milliseconds. This value is passed as both timing arguments and is also reported to
            // analytics when the timeout fires.
            int timeOut = 40000;

            // If no ITimerService is registered, no timer is created and the view never times out.
            ServiceLocator.Instance.GetService<ITimerService>()?.CreateTimer("AvodLeadGenerationOfferViewTimer", timeOut, timeOut, (o) =>
            {
                AnalyticsService?.AddTimeoutEvent(timeOut);

                _continueAction?.Invoke();
            })?.Start();
        }

        private static void StopAndRemoveTimer()
        {
            ITimerService timerService = ServiceLocator.Instance.GetService<ITimerService>();
            // The name must match the one used in CreateAndStartTimer, or the timer keeps running.
            ITimer avodLeadGenerationOfferViewTimer = timerService?.GetTimer("AvodLeadGenerationOfferViewTimer");

            avodLeadGenerationOfferViewTimer?.Stop();
            timerService?.RemoveTimer("AvodLeadGenerationOfferViewTimer");
        }

        /// <summary>
        /// With an address and both services available, this shows the please-wait view and sends
        /// the confirmation request; the answer arrives later in ProcessEmailConfirmResult. If
        /// either service is missing, nothing is shown or invoked. Without an address, the flow
        /// exits at once.
        /// </summary>
        private static void ShowPleaseWaitViewAndSendEmailConfirm()
        {
            if (!string.IsNullOrEmpty(_emailAddress))
            {
                IMarketingServices marketingService = ServiceLocator.Instance.GetService<IMarketingServices>();
                IStoreManager storeManager = ServiceLocator.Instance.GetService<IStoreManager>();

                if (marketingService != null && storeManager != null)
                {
                    OrchestrationService.ViewShow("please_wait_view");

                    SendEmailConfirmCallback sendEmailConfirmCallback = new SendEmailConfirmCallback((emailConfirmResult) =>
                    {
                        ProcessEmailConfirmResult(emailConfirmResult);
                    });
                    marketingService.SendEmailConfirm(storeManager.KioskId, _emailAddress, null, sendEmailConfirmCallback);
                }
            }
            else
            {
                _continueAction?.Invoke();
            }
        }

        /// <summary>
        /// A null result skips the opt-in and exits. Otherwise the confirmed status is stored
        /// before the opt-in, so the opt-in sends the server's status rather than the one from the
        /// parameters.
        /// </summary>
        private static void ProcessEmailConfirmResult(IEmailConfirmResult result)
        {
            if (result != null)
            {
                _optInConfirmationStatus = result.ConfirmationStatus;
                SendKioskOptInsAndShowLeadGenerationOfferConfirmationView();
            }
            else
            {
                _continueAction?.Invoke();
            }
        }

        /// <summary>
        /// Sends the opt-in through SignupFunctions using the current status. When both services
        /// exist, it sends a second opt-in through the marketing service with fixed template and
        /// campaign names. The confirmation view is shown whether or not those services exist, and
        /// it receives the same continue action.
        /// </summary>
        private static void SendKioskOptInsAndShowLeadGenerationOfferConfirmationView()
        {
            if (!string.IsNullOrEmpty(_emailAddress))
            {
                SignupFunctions.SendKioskOptInForMarketingCampaignMessages(KioskOptInItemId.AvodLeadGenerationOffer, _optInConfirmationStatus, _emailAddress);

                IMarketingServices marketingService = ServiceLocator.Instance.GetService<IMarketingServices>();
                IStoreManager storeManager = ServiceLocator.Instance.GetService<IStoreManager>();

                if (marketingService != null && storeManager != null)
                {
                    IOptInItem optInItem = marketingService.NewOptInItem();
                    optInItem.Item_Type = KioskOptIntItemType.Unknown;
                    optInItem.ItemId = 0;
                    optInItem.OptInMethodData = _emailAddress;
                    optInItem.OptInMethodType = OptInMethodType.Email;
                    optInItem.TemplateName = "AvodLeadGenerationOfferOptInTemplate";
                    optInItem.CampaignName = "AvodLeadGenerationOfferOptInCampaign";

                    List<IOptInItem> optInItems = new List<IOptInItem>() { optInItem };

                    marketingService.KioskOptIn(storeManager.KioskId, optInItems, null);
                }

                OrchestrationService.ViewShow("lead_generation_offer_confirmation_view", new LeadGenerationOfferConfirmationViewParameters
                {
                    ContinueAction = _continueAction
                });
            }
            else
            {
                _continueAction?.Invoke();
            }
        }

        /// <summary>
        /// Records the press, then exits without sending any opt-in.
        /// </summary>
        private static void AvodLeadGenerationOfferViewModel_OnNoButtonClicked()
        {
            AnalyticsService?.AddButtonPressEvent("AvodLeadGenerationOfferNoButton", null);

            _continueAction?.Invoke();
        }

        /// <summary>
        /// A known address goes straight to the opt-in and the confirmation view with no confirm
        /// request. Only a typed address goes through ShowPleaseWaitViewAndSendEmailConfirm.
        /// </summary>
        private static void AvodLeadGenerationOfferViewModel_OnEmailButtonClicked()
        {
            AnalyticsService?.AddButtonPressEvent("AvodLeadGenerationOfferEmailButton", null);

            if (!string.IsNullOrEmpty(_emailAddress))
            {
                SendKioskOptInsAndShowLeadGenerationOfferConfirmationView();
            }
            else
            {
                // Entry is limited to 64 characters and must pass
                // ValidationServices.IsValidEmailAddress. Cancel exits the flow. Continue stores
                // the typed address before the confirm step, which reads it from the static field.
                KeyboardInfo keyboardInfo = new KeyboardInfo
                {
                    KeyboardMode = KeyboardMode.EmailAddressFull,
                    MaxLength = 64,
                    KeyboardText = null,
                    IsValidEntry = new Predicate<string>(ValidationServices.IsValidEmailAddress),
                    ErrorMessage = string.Empty,
                    KeepKeyboardTextOnInitialErrorMessage = true,
                    CancelAction = () =>
                    {
                        _continueAction?.Invoke();
                    },
                    ContinueAction = (emailAddress) =>
                    {
                        _emailAddress = emailAddress;

                        ShowPleaseWaitViewAndSendEmailConfirm();
                    }
                };

                OrchestrationService.ViewShow("keyboard_lead_generation_signup_view", keyboardInfo);
            }
        }

        private static void AvodLeadGenerationOfferViewModel_OnQRCodeButtonClicked()
        {
            AnalyticsService?.AddButtonPressEvent("AvodLeadGenerationOfferQRCodeButton", null);

            // The image is null when the kiosk client service or its QR utilities are unavailable.
            BitmapImage qrCodeImage = ServiceLocator.Instance.GetService<IKioskClientService>()?.QRCodeUtilities?.GetQRCodeImage(Resources.avod_lead_generation_qr_code_image_url, true);
            // The same go-back action is passed for both dialog callbacks, so either dialog button
            // returns to the previous view.
            Action action = new Action(() =>
            {
                OrchestrationService.ViewGoBackSafe("QR Code DONE Button", false);
            });

            MessagePopupViewController.ShowQRCodeDialog(qrCodeImage, Resources.avod_lead_generation_qr_code_display_url, action, action);
        }
        #endregion Methods
    }
}
