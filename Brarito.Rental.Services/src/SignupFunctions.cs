/*
 * Runs the kiosk's account signup steps. It sends marketing opt-in messages by email or SMS,
 * creates the account through the personalization service, fills the session with a new logged-in
 * profile, adds a subscription to the cart and unwinds back to the cart or browse view. Email
 * entry runs as a chain: ShowEnterEmailView arms an idle timer and shows the keyboard, and
 * Continue stops the timer and calls ValidateEmail. ValidateEmail shows a wait view and asks the
 * marketing service to confirm the address, and its callback reaches ProcessConfirmEmailResult. A
 * shared EmailEntryInfo carries the timer name, the entered address and the caller's callbacks
 * through these steps.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.Rental.Model;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Personalization;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.Model.Transaction;
using Brarito.Rental.Services.Controllers;
using Brarito.Rental.Services.Session;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Properties;
using Brarito.Rental.UI.Utility;
using Brarito.Rental.UI.Views;
using System;
using System.Linq;
using System.Security;

namespace Brarito.Rental.Services
{
    public class SignupFunctions
    {
        /// <summary>
        /// The status picks the channels. Request, AlreadyRequested and PendingConfirmation send an
        /// email opt-in, plus an SMS one for the text club item. RequestSMSOnly sends only SMS, and
        /// any other status sends nothing. The SMS call is also given the email address.
        /// </summary>
        public static void SendKioskOptInForMarketingCampaignMessages(KioskOptInItemId kioskOptInItemId,
            ConfirmationStatus currentConfirmationStatus, string emailAddress)
        {
            if (currentConfirmationStatus == ConfirmationStatus.Request ||
                currentConfirmationStatus == ConfirmationStatus.AlreadyRequested ||
                currentConfirmationStatus == ConfirmationStatus.PendingConfirmation)
            {
                CheckoutFunctions.SendKioskOptinForMarketingCampaign(KioskOptIntItemType.Email, kioskOptInItemId,
                    emailAddress);
                if (kioskOptInItemId == KioskOptInItemId.RBXMarketingTextClub)
                {
                    CheckoutFunctions.SendKioskOptinForMarketingCampaign(KioskOptIntItemType.SMS, kioskOptInItemId,
                        emailAddress);
                }
            }
            else if (currentConfirmationStatus == ConfirmationStatus.RequestSMSOnly)
            {
                CheckoutFunctions.SendKioskOptinForMarketingCampaign(KioskOptIntItemType.SMS, kioskOptInItemId,
                    emailAddress);
            }

            // Marks the opt-in as shown whatever status was passed, but only when a session with
            // browse and signup flow state exists; otherwise the flag is skipped.
            if (Session.Session.Instance?.BrowseState?.SignupFlowState != null)
            {
                Session.Session.Instance.BrowseState.SignupFlowState.MarketingOptInShown = true;
            }
        }

        /// <summary>
        /// Hands the details to the personalization service and returns at once, so the outcome
        /// arrives only through the callback. The service takes acceptedPerksSignup before
        /// optinForTextClub, the reverse of this method's parameter order.
        /// </summary>
        public static void CallUpdateAccountImmediate(string phoneNumber, SecureString pin, string emailAddress,
            string customerProfileNumber, bool optinForTextClub, bool acceptedPerksSignup,
            Action<IUpdateAccountResult> callback, AccountSourceType source = AccountSourceType.ThePass)
        {
            var personalizationService = ServiceLocator.Instance.GetService<IPersonalizationService>();
            LogHelper.Instance.Log("Calling PersonalizationService.UpdateAccount");
            personalizationService.UpdateAccount(customerProfileNumber, emailAddress, phoneNumber, pin,
                acceptedPerksSignup,
                optinForTextClub, callback, source: source);
        }

        /// <summary>
        /// Gives the session a logged-in personalization profile for a newly created account, then
        /// writes the contact details on it and replaces UserInfo. Nothing happens when there is no
        /// session.
        /// </summary>
        public static void SetNewAccountLoggedInState(IUpdateAccountResult updateAccountResult, string emailAddress,
            string mobilePhoneNumber = null, bool textClubEnabled = false)
        {
            if (Session.Session.Instance != null)
            {
                IPersonalizationSession personalizationSession = null;
                // A fresh profile is built only when none exists. An existing one is reused and
                // keeps its subscription and loyalty data; only the fields set after this block
                // change.
                if (Session.Session.Instance.PersonalizationSession == null)
                {
                    personalizationSession = new Personalization.PersonalizationSession
                    {
                        IsLoggedIn = true,
                        IsCPNewInThisSession = true,
                        PromptForPerks = false,
                        PromptForEarlyId = false,
                        SubscriptionData = new SubscriptionData()
                    };
                    
                    var dataService = ServiceLocator.Instance.GetService<IDataService>();
                    // A missing data service or product list leaves EligibleSubscriptionPlanIds
                    // empty instead of failing; otherwise each product's SubscriptionId is added
                    // in list order.
                    var braritoPlusSubscriptionProducts = dataService?.GetBraritoPlusSubscriptionProducts()?.ToList();

                    braritoPlusSubscriptionProducts?.ForEach(x => personalizationSession.SubscriptionData.EligibleSubscriptionPlanIds.Add(x.SubscriptionId));
                    
                    personalizationSession.SubscriptionData.TempPassword = updateAccountResult?.TempPassword;

                    personalizationSession.LoyaltySession = new Personalization.LoyaltySession
                    {
                        PointsBalance = 0
                    };
                    // New accounts start with zero points at the Standard tier, and the tier name
                    // is the enum's text, here "Standard".
                    var loyaltyTier = LoyaltyTiers.Standard;
                    
                    personalizationSession.LoyaltySession.LoyaltyTier = loyaltyTier;
                    personalizationSession.LoyaltySession.LoyaltyTierName = loyaltyTier.ToString();

                    Session.Session.Instance.PersonalizationSession = personalizationSession;
                }
                else
                {
                    personalizationSession = Session.Session.Instance.PersonalizationSession;
                }

                // These fields are overwritten on a reused profile too. A null result sets
                // CustomerProfileNumber to null in both the profile and UserInfo.
                personalizationSession.CustomerProfileNumber = updateAccountResult?.CustomerProfileNumber;
                personalizationSession.LoginEmailAddress = emailAddress;
                personalizationSession.MobilePhoneNumber = mobilePhoneNumber;
                personalizationSession.TextClubEnabled = textClubEnabled;
                Session.Session.Instance.UserInfo = new UserInfo
                {
                    Email = emailAddress,
                    CustomerProfileNumber = updateAccountResult?.CustomerProfileNumber
                };
            }
        }

        public static void AddSubscriptionAndReturnToShoppingCartOrBrowseView(ISubscriptionProduct subscriptionProduct)
        {
            var shoppingCartService = ServiceLocator.Instance.GetService<IRentalShoppingCartService>();
            var cart = shoppingCartService?.CurrentRentalShoppingCart;
            // The subscription item is added only when a current cart exists, but the navigation
            // below happens either way.
            if (cart != null)
                cart.AddSubscriptionItem(shoppingCartService?.CreateRentalShoppingCartItemFromSubscriptionProduct(subscriptionProduct));
            ReturnToShoppingCartOrBrowseView("added_subscription_to_cart");
        }

        public static void UpdateMarketingOptInConfirmationStatus(string emailAddress)
        {
            var cart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>()?.CurrentRentalShoppingCart;

            if (cart != null)
            {
                // Opt-in messages go out only when the cart status is neither YES nor Confirmed.
                // They use the plain marketing item, so Request-type statuses send email only and
                // no text club SMS.
                if (cart.MarketingOptInConfirmationStatus != OptInConfirmationStatus.YES)
                {
                    var confirmationStatus = cart.MarketingOptInConfirmationStatus;
                    if (confirmationStatus != ConfirmationStatus.Confirmed)
                    {
                        SendKioskOptInForMarketingCampaignMessages( KioskOptInItemId.RBXMarketing, confirmationStatus,
                            emailAddress);
                    }
                }
            }
        }

        public static void ReturnToShoppingCartOrBrowseView(string context = null)
        {
            // The shopping cart view is preferred when both views are on the stack. If neither is
            // found, there is no navigation and the context is dropped.
            if (OrchestrationService.PeekViewFrameByName("shopping_cart_view", out _) != null)
            {
                OrchestrationService.UnwindToSafe("shopping_cart_view", true, context);
            }
            else if (OrchestrationService.PeekViewFrameByName("browse_view", out _) != null)
            {
                OrchestrationService.UnwindToSafe("browse_view", true, context);
            }
        }

        /// <summary>
        /// Settings and callbacks shared by the email entry steps. IdleTimerName links the timer
        /// created here to the later stop and restart calls, and EmailAddress keeps the last entry
        /// so it can be filled back in after an error.
        /// </summary>
        public class EmailEntryInfo
        {
            public string IdleTimerName { get; set; }
            public string EmailAddress { get; set; }
            public Action<string> SetEmailAddressAction { get; set; }
            public Action TimeoutAction { get; set; }
            public Action<IEmailConfirmResult> ProcessSuccessfulConfirmEmailResult { get; set; }
            public KeyboardMode KeyboardMode { get; set; }
            public string KeyboardViewName { get; set; }
        }

        public static void ShowEnterEmailView(EmailEntryInfo emailEntryInfo)
        {
            // Any TimeoutAction the caller set is replaced here. This one removes the timer,
            // leaves the current view and unwinds out of the signup flow.
            emailEntryInfo.TimeoutAction = () =>
            {
                OrchestrationService.RemoveIdleTimer(emailEntryInfo?.IdleTimerName);
                OrchestrationService.ViewGoBackSafe("Signup Email Entry Timeout");
                LogHelper.Instance.Log("Finished Sign up flow with timeout.");
                ReturnToShoppingCartOrBrowseView("timeout. exiting sign up flow.");
            };

            // The timer must exist before the keyboard actions are built, because Cancel and
            // Continue capture it in order to stop it.
            var idleTimer = ConfigureIdleTimer(emailEntryInfo);

            // Entry is capped at 64 characters and checked by IsValidEmailAddress. Typed text is
            // kept when an error message first appears.
            var keyboardInfo = new KeyboardInfo
            {
                MaxLength = 64,
                KeyboardText = null,
                IsValidEntry = ValidationServices.IsValidEmailAddress,
                ErrorMessage = string.Empty,
                KeepKeyboardTextOnInitialErrorMessage = true,
                CancelAction = () =>
                {
                    idleTimer?.Stop();
                    OrchestrationService.ViewGoBackSafe("Signup Email Entry Cancel");
                },
                ContinueAction = (string email) =>
                {
                    // Stopping the timer first keeps the timeout dialog from appearing during the
                    // confirmation call; ProcessConfirmEmailResult restarts it on failure.
                    idleTimer?.Stop();
                    emailEntryInfo?.SetEmailAddressAction.Invoke(email);
                    emailEntryInfo.EmailAddress = email;
                    ValidateEmail(email, emailEntryInfo);
                },
                KeyboardMode = emailEntryInfo.KeyboardMode
            };

            // Started just before the keyboard is shown, so the countdown covers only time spent
            // on that view.
            idleTimer?.Start();
            OrchestrationService.ViewShow(emailEntryInfo.KeyboardViewName, keyboardInfo);
        }

        private static void ValidateEmail(string email, EmailEntryInfo emailEntryInfo)
        {
            // The wait view is pushed over the keyboard. ProcessConfirmEmailResult depends on
            // this, going back one view to reach the keyboard again.
            OrchestrationService.ViewShowSafe("please_wait_view");
            var marketingService = ServiceLocator.Instance.GetService<IMarketingServices>();
            // Falls back to kiosk id 0 when no store manager is registered.
            var kioskId = ServiceLocator.Instance.GetService<IStoreManager>()?.KioskId ?? 0;
            var sendEmailConfirmCallback = new SendEmailConfirmCallback(result =>
            {
                ProcessConfirmEmailResult(result, emailEntryInfo);
            });

            marketingService.SendEmailConfirm(kioskId, email, null, sendEmailConfirmCallback);
        }

        private static IIdleTimer ConfigureIdleTimer(EmailEntryInfo emailEntryInfo)
        {
            var idleTimer = OrchestrationService.CreateIdleTimer(emailEntryInfo.IdleTimerName);
            var timeout = OrchestrationService.TTSGetTimeout("Medium", 40000);
            var tts = ServiceLocator.Instance.GetService<ITextToSpeechService>();
            // When a text-to-speech service is present and enabled, the timeout is set to 90
            // seconds (90000 ms) in place of the TTSGetTimeout value; otherwise that value stays.
            timeout = tts != null && tts.TTSEnabled ? (int)TimeSpan.FromSeconds(90).TotalMilliseconds : timeout;
            // When it expires, the timer opens the need-more-time dialog rather than leaving the
            // flow directly.
            idleTimer?.Initialize(timeout, () => { ShowTimeoutDialog(emailEntryInfo); });
            return idleTimer;
        }

        private static void ShowTimeoutDialog(EmailEntryInfo emailEntryParameters)
        {
            // The named timer is stopped so it cannot fire again while the dialog is open.
            OrchestrationService.StopIdleTimer(emailEntryParameters.IdleTimerName);
            var parms = new IdleTimeoutMessageViewParameter
            {
                IdleTimerName = emailEntryParameters.IdleTimerName,
                NoAction = () =>
                {
                    // Closes the dialog, then runs TimeoutAction, which ends the signup flow.
                    OrchestrationService.ViewGoBackSafe($"need_more_time:first_button");
                    emailEntryParameters.TimeoutAction?.Invoke();
                },
                YesAction = () =>
                {
                    var viewService = ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IViewService>();
                    // Closes the dialog and restarts the same named timer, leaving the user on the
                    // keyboard.
                    OrchestrationService.ViewGoBackSafe($"need_more_time:second_button");
                    OrchestrationService.StartIdleTimer(emailEntryParameters.IdleTimerName, false);
                }
            };

            OrchestrationService.ViewShow("idle_timeout_message_view", parms);
        }

        private static void ProcessConfirmEmailResult(IEmailConfirmResult result,
            EmailEntryInfo emailEntryInfo)
        {
            // Success needs both a successful call and either a customer profile number or a
            // verified email. For example, Success with an empty profile number and EmailVerified
            // null is treated as a failure.
            if (result.Success && (!string.IsNullOrEmpty(result.CustomerProfileNumber) || result.EmailVerified == true))
            {
                emailEntryInfo?.ProcessSuccessfulConfirmEmailResult(result);
            }
            else
            {
                // The two failure kinds are logged differently: a failed call lists its errors,
                // while a successful call that was not verified gets a fixed message.
                if (!result.Success)
                {
                    string errorMessages = string.Empty;

                    errorMessages = GetErrorsAsString(result.Errors, errorMessages);

                    LogHelper.Instance.Log("ProcessConfirmEmailResult ConfirmEmail unsuccessful. " + errorMessages);
                }
                else
                {
                    LogHelper.Instance.Log("ProcessConfirmEmailResult Email verify failed.");
                }

                LogHelper.Instance.Log("returning to keyboard view to display error");

                // Restarts the timer that Continue paused and pops the wait view, so the keyboard
                // is expected on top again.
                OrchestrationService.StartIdleTimer(emailEntryInfo?.IdleTimerName, false);
                OrchestrationService.ViewGoBackSafe("ProcessConfirmEmailResult");

                var viewService = ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IViewService>();
                var viewFrame = viewService?.PeekViewFrame();

                if (viewService != null && viewFrame != null)
                {
                    // The error is written into the keyboard's parameter only when the top frame
                    // is the configured keyboard view. It shows the resource error text, fills in
                    // the rejected address and clears the code, then shows the view again.
                    if (viewFrame?.ViewFrame?.ViewName == emailEntryInfo?.KeyboardViewName)
                    {
                        if (viewFrame.Parameter is KeyboardInfo kbInfo)
                        {
                            OrchestrationService.SetCurrentUICulture();
                            kbInfo.ErrorMessage = Resources.receipt_email_error;
                            kbInfo.KeyboardText = emailEntryInfo?.EmailAddress;
                            kbInfo.KeyboardCode = string.Empty;
                        }
                        viewService.Show();
                    }
                }
            }
        }

        /// <summary>
        /// Appends each error as " [code] description." to the given prefix. For example, an empty
        /// prefix with one error of code E1 and description Bad gives " [E1] Bad.". Null errors
        /// return the prefix unchanged.
        /// </summary>
        private static string GetErrorsAsString(ErrorList errors, string errorMessages)
        {
            if (errors != null)
            {
                foreach (var error in errors)
                {
                    errorMessages = errorMessages + " [" + error.Code + "] " + error.Description + ".";
                }
            }

            return errorMessages;
        }
    }
}
