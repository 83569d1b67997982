/*
 * Runs a kiosk screen that offers a sign-up by email, or points the user to a QR code. Configuring
 * the screen starts a repeating timeout, fills box art and texts from the parameters, and wires
 * three button handlers to a new view model. The handlers share the static email address,
 * confirmation status and continue action. No continues. Email either goes straight to the opt-in
 * calls when an address is known, or collects one on a keyboard view and has it confirmed first.
 * QR opens a dialog. LeaveBraritoPlusLeadGenerationOfferView must run when the screen is left, or
 * the timeout keeps invoking the continue action.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.Rental.Model;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.Personalization;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using Brarito.Rental.UI.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Brarito.Rental.Services.Controllers
{
    public class BraritoPlusLeadGenerationOfferViewController : BaseViewController
    {
        /// <summary>
        /// State is static and shared by every showing of the view; each call to
        /// ConfigureBraritoPlusLeadGenerationOfferView overwrites it, so only one instance of this
        /// screen can be live at a time.
        /// </summary>
        static string _emailAddress = null;
        /// <summary>
        /// Starts as NotConfirmed and is overwritten from the parameters or from an email-confirm
        /// result; it picks the No button text and message visibility and is passed to the campaign
        /// opt-in call.
        /// </summary>
        static OptInConfirmationStatus _optInConfirmationStatus = OptInConfirmationStatus.NotConfirmed;
        /// <summary>
        /// May be null, so every exit path invokes it with ?.; it is also handed on to the
        /// confirmation view.
        /// </summary>
        static Action _continueAction = null;

        /// <summary>
        /// Null parameters leave the email null, the status NotConfirmed and the continue action
        /// null, so the view shows the no-email text and the QR panel.
        /// </summary>
        public static void ConfigureBraritoPlusLeadGenerationOfferView(BraritoPlusLeadGenerationOfferViewParameters braritoPlusLeadGenerationOfferViewParameters)
        {
            // The timer is created before the view control is looked up, so it starts even when no
            // view is returned.
            CreateAndStartTimer();

            FrameworkElement viewUserControl = GetViewUserControl();
            if (viewUserControl != null)
            {
                BraritoPlusLeadGenerationOfferViewModel viewModel = new BraritoPlusLeadGenerationOfferViewModel();
                PopulateBoxArt(viewModel);

                _emailAddress = braritoPlusLeadGenerationOfferViewParameters?.EmailAddress;
                _optInConfirmationStatus = braritoPlusLeadGenerationOfferViewParameters?.OptInConfirmationStatus ?? OptInConfirmationStatus.NotConfirmed;

                viewModel.EmailText = !string.IsNullOrEmpty(_emailAddress) ? string.Format(Resources.brarito_plus_lead_generation_has_email_text, _emailAddress) :
                                                                            Resources.brarito_plus_lead_generation_no_email_text;

                // A confirmed status hides the email message and labels the button "not now"; any
                // other status shows the message and uses "no thanks", both upper-cased.
                viewModel.EmailMessageTextVisibility = _optInConfirmationStatus == OptInConfirmationStatus.Confirmed ? Visibility.Collapsed : Visibility.Visible;
                viewModel.NoButtonText = _optInConfirmationStatus == OptInConfirmationStatus.Confirmed ? Resources.not_now_button.ToUpper() : Resources.no_thanks_button.ToUpper();
                // The QR panel is offered only when no address is known.
                viewModel.QRCodeStackPanelVisibility = !string.IsNullOrEmpty(_emailAddress) ? Visibility.Collapsed : Visibility.Visible;

                _continueAction = braritoPlusLeadGenerationOfferViewParameters?.ContinueAction;

                // Handlers are static, so they read the shared fields and not this view model
                // instance.
                viewModel.OnNoButtonClicked += BraritoPlusLeadGenerationOfferViewModel_OnNoButtonClicked;
                viewModel.OnEmailButtonClicked += BraritoPlusLeadGenerationOfferViewModel_OnEmailButtonClicked;
                viewModel.OnQRCodeButtonClicked += BraritoPlusLeadGenerationOfferViewModel_OnQRCodeButtonClicked;

                // DataContext is assigned last, after every property and handler is set on the
                // view model.
                viewUserControl.DataContext = viewModel;
            }
        }

        public static void LeaveBraritoPlusLeadGenerationOfferView()
        {
            StopAndRemoveTimer();
        }

        private static void CreateAndStartTimer()
        {
            ITimerService timerService = ServiceLocator.Instance.GetService<ITimerService>();
            // The same value in milliseconds is reported to analytics on timeout.
            const int timeOut = 40000;
            // Due time and period are both 40000 ms, so the callback fires every 40 seconds until
            // LeaveBraritoPlusLeadGenerationOfferView removes the timer by this same name.
            ITimer timer = timerService?.CreateTimer("BraritoPlusLeadGenerationOfferViewTimer", timeOut, timeOut, o =>
            {
                AnalyticsService?.AddTimeoutEvent(timeOut);

                _continueAction?.Invoke();
            });

            timer?.Start();
        }

        /// <summary>
        /// Finds the timer by the name used in CreateAndStartTimer; a missing service or timer is
        /// skipped through the null-conditional calls.
        /// </summary>
        private static void StopAndRemoveTimer()
        {
            ITimerService timerService = ServiceLocator.Instance.GetService<ITimerService>();
            ITimer timer = timerService?.GetTimer("BraritoPlusLeadGenerationOfferViewTimer");
            timer?.Stop();
            timerService?.RemoveTimer("BraritoPlusLeadGenerationOfferViewTimer");
        }

        /// <summary>
        /// Fills properties named BoxArt1 to BoxArt9 by reflection from up to nine new-inventory
        /// movies sorted alphabetically; a missing property is skipped.
        /// </summary>
        private static void PopulateBoxArt(BraritoPlusLeadGenerationOfferViewModel braritoPlusLeadGenerationOfferViewModel)
        {
            IDataService dataService = ServiceLocator.Instance.GetService<IDataService>();

            List<Model.KioskProduct.IKioskProduct> products = null;
            dataService?.GetProducts(Model.KioskProduct.BrowseViewFilter.NewStoreInventoryProducts, Model.KioskProduct.TitleFamily.Movie, Model.KioskProduct.TitleType.Any, Model.KioskProduct.BrowseSort.Alphabetical, null, null, null, null, false, null, null, out products, null, null);
            if (products != null)
            {
                int count = 1;
                foreach (Model.KioskProduct.IKioskProduct kioskProduct in products.Take(9))
                {
                    // The post-increment maps the first product to BoxArt1; with three products
                    // only BoxArt1 to BoxArt3 are set and the rest keep their defaults.
                    braritoPlusLeadGenerationOfferViewModel?.GetType()?.GetProperty($"BoxArt{count++}")?.SetValue(braritoPlusLeadGenerationOfferViewModel, GetProductBitmapImage(kioskProduct));
                }
            }
        }

        /// <summary>
        /// Reached from the keyboard view after the entered address has been stored in
        /// _emailAddress.
        /// </summary>
        private static void ShowPleaseWaitViewAndSendEmailConfirm()
        {
            if (!string.IsNullOrEmpty(_emailAddress))
            {
                IMarketingServices marketingServices = ServiceLocator.Instance.GetService<IMarketingServices>();
                IStoreManager storeManager = ServiceLocator.Instance.GetService<IStoreManager>();
                if (marketingServices != null && storeManager != null)
                {
                    // The please-wait view is shown before the confirm request; the callback then
                    // moves on to the next screen.
                    ViewShow("please_wait_view");

                    SendEmailConfirmCallback sendEmailConfirmCallback = new SendEmailConfirmCallback((emailConfirmResult) =>
                    {
                        ProcessEmailConfirmResult(emailConfirmResult);
                    });

                    marketingServices.SendEmailConfirm(storeManager.KioskId, _emailAddress, null, sendEmailConfirmCallback);
                }
            }
            else
            {
                _continueAction?.Invoke();
            }
        }

        /// <summary>
        /// A null result skips the opt-in calls and continues; otherwise its status replaces the
        /// stored one before the opt-ins are sent.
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
        /// Reached directly from the Email button when an address is already known, or after the
        /// email confirm result arrives.
        /// </summary>
        private static void SendKioskOptInsAndShowLeadGenerationOfferConfirmationView()
        {
            if (!string.IsNullOrEmpty(_emailAddress))
            {
                // The campaign opt-in is sent before the services are looked up, so it goes out
                // even if they are unavailable.
                SignupFunctions.SendKioskOptInForMarketingCampaignMessages(KioskOptInItemId.BraritoPlusLeadGeneration, _optInConfirmationStatus, _emailAddress);

                IMarketingServices marketingServices = ServiceLocator.Instance.GetService<IMarketingServices>();
                IStoreManager storeManager = ServiceLocator.Instance.GetService<IStoreManager>();
                if (marketingServices != null && storeManager != null)
                {
                    // A single custom item carries the email as its method data; the template and
                    // campaign names identify this offer.
                    IOptInItem optInItem = marketingServices.NewOptInItem();
                    optInItem.Item_Type = KioskOptIntItemType.Custom;
                    optInItem.ItemId = 0;
                    optInItem.OptInMethodData = _emailAddress;
                    optInItem.OptInMethodType = OptInMethodType.Email;
                    optInItem.TemplateName = "BraritoPlusLeadGenerationOfferOptInTemplate";
                    optInItem.CampaignName = "BraritoPlusLeadGenerationOfferOptInCampaign";
                    List<IOptInItem> optInItemList = new List<IOptInItem>() { optInItem };

                    marketingServices.KioskOptIn(storeManager.KioskId, optInItemList);
                }
                // The confirmation view is shown even without the marketing services, and it
                // receives the stored continue action so it can proceed.
                ViewShow("lead_generation_offer_confirmation_view", new LeadGenerationOfferConfirmationViewParameters() { ContinueAction = _continueAction });
            }
            else
            {
                _continueAction?.Invoke();
            }
        }

        private static void BraritoPlusLeadGenerationOfferViewModel_OnNoButtonClicked()
        {
            AnalyticsService?.AddButtonPressEvent("BraritoPlusLeadGenerationOfferNoButton");

            _continueAction?.Invoke();
        }

        private static void BraritoPlusLeadGenerationOfferViewModel_OnEmailButtonClicked()
        {
            AnalyticsService?.AddButtonPressEvent("BraritoPlusLeadGenerationOfferEmailButton");

            if (!string.IsNullOrEmpty(_emailAddress))
            {
                SendKioskOptInsAndShowLeadGenerationOfferConfirmationView();
            }
            else
            {
                // Email keyboard limited to 64 characters, validated by IsValidEmailAddress;
                // cancel continues, and continue stores the address and requests confirmation.
                KeyboardInfo keyboardInfo = new KeyboardInfo()
                {
                    KeyboardMode = UI.Controls.KeyboardMode.Email,
                    MaxLength = 64,
                    KeyboardText = null,
                    IsValidEntry = ValidationServices.IsValidEmailAddress,
                    ErrorMessage = string.Empty,
                    KeepKeyboardTextOnInitialErrorMessage = true,
                    CancelAction = () =>
                    {
                        _continueAction?.Invoke();
                    },
                    ContinueAction = emailAddress =>
                    {
                        // Stored first because ShowPleaseWaitViewAndSendEmailConfirm reads the
                        // static field, not a parameter.
                        _emailAddress = emailAddress;
                        ShowPleaseWaitViewAndSendEmailConfirm();
                    },
                };
                ViewShow("keyboard_lead_generation_signup_view", keyboardInfo);
            }
        }

        private static void BraritoPlusLeadGenerationOfferViewModel_OnQRCodeButtonClicked()
        {
            AnalyticsService?.AddButtonPressEvent("BraritoPlusLeadGenerationOfferQRCodeButton");

            // The image is null when the client service or its QR utilities are missing.
            var qrCodeImage = ServiceLocator.Instance.GetService<Model.KioskClientService.IKioskClientService>()?.QRCodeUtilities?.GetQRCodeImage(Resources.brarito_plus_lead_generation_qr_code_image_url);

            // prepare actions
            Action doneAction = () =>
            {
                ViewGoBackSafe("QR Code DONE Button");
            };

            // show dialog
            MessagePopupViewController.ShowQRCodeDialog(qrCodeImage, Resources.brarito_plus_lead_generation_qr_code_display_url, doneAction, doneAction);
        }
    }
}
