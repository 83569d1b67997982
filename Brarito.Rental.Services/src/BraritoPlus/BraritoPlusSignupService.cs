/*
 * Runs the kiosk flow that enrolls a customer in a Brarito+ subscription. StartBraritoPlusSignup
 * stores the chosen product. For a logged-in customer it takes the email from the session and
 * checks eligibility at once. Otherwise it shows an email entry view, whose callbacks store the
 * typed address and, once the email is confirmed with no existing profile number, run the same
 * eligibility check. An eligible customer is shown the terms acceptance view, and
 * AddBraritoPlusSubscriptionPrerequisites then either updates the account first or adds the
 * subscription straight away. The two static fields carry state between these steps, so
 * StartBraritoPlusSignup must run first, and a new signup overwrites the previous one's values.
 */
using Brarito.Core;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Personalization;
using Brarito.Rental.Model.Promotion;
using Brarito.Rental.Services.Controllers;
using Brarito.Rental.Services.Session;
using Brarito.Rental.UI.Controls;
using System;

namespace Brarito.Rental.Services.BraritoPlus
{
    public class BraritoPlusSignupService
    {
        /// <summary>
        /// Email for the current signup, set from the logged-in session or by the email entry
        /// callback. It is read by the terms view parameters, the marketing opt-in update, the
        /// account update and the new-account login.
        /// </summary>
        private static string _emailAddress;

        /// <summary>
        /// Product set in StartBraritoPlusSignup. Its SubscriptionId drives the eligibility check,
        /// and it is the item added to the cart on success.
        /// </summary>
        private static IBraritoPlusSubscriptionProduct _braritoPlusSubscriptionProduct;

        private const string IdleTimerName = "brarito_plus_signup_idle_timer";

        /// <summary>
        /// Entry point of the flow. Logged-in customers skip email entry entirely; the return after
        /// the eligibility check keeps them from also seeing the email view.
        /// </summary>
        public static void StartBraritoPlusSignup(IBraritoPlusSubscriptionProduct braritoPlusSubscriptionProduct)
        {
            _braritoPlusSubscriptionProduct = braritoPlusSubscriptionProduct;

            IPersonalizationSession? personalizationSession = Session.Session.Instance?.PersonalizationSession;

            // The property pattern matches only a non-null session with IsLoggedIn true, so a
            // missing session or a guest session falls through to email entry.
            if (personalizationSession is { IsLoggedIn: true })
            {
                _emailAddress = personalizationSession.LoginEmailAddress;
                ConfirmAccountIsEligibleForBraritoPlusOffer();
                return;
            }

            // The callbacks are how control comes back into this class: SetEmailAddress stores the
            // typed address, and ProcessSuccessfulConfirmEmailResult continues the flow after
            // confirmation.
            SignupFunctions.ShowEnterEmailView(new SignupFunctions.EmailEntryInfo
            {
                IdleTimerName = IdleTimerName,
                SetEmailAddressAction = SetEmailAddress,
                ProcessSuccessfulConfirmEmailResult = ProcessSuccessfulConfirmEmailResult,
                KeyboardMode = KeyboardMode.EmailBraritoPlus,
                KeyboardViewName = "keyboard_brarito_plus_signup_view"
            });
        }

        /// <summary>
        /// The checks run in a fixed order: service down, then existing active subscription, then
        /// product eligibility. The first one that fails logs, shows an error popup whose continue
        /// action returns to the cart or browse view, and blocks the terms view. With no session,
        /// or no SubscriptionData and no active subscription, no branch fires and the customer goes
        /// on to the terms view.
        /// </summary>
        private static void ConfirmAccountIsEligibleForBraritoPlusOffer()
        {
            bool eligible = true;

            void continueAction()
            {
                SignupFunctions.ReturnToShoppingCartOrBrowseView();
            }

            IPersonalizationSession? personalizationSession = Session.Session.Instance?.PersonalizationSession;

            // The comparison with true makes a null session or null SubscriptionData count as not
            // down.
            if (personalizationSession?.SubscriptionData?.SubscriptionServiceIsDown == true)
            {
                LogHelper.Instance.Log("Unable to sign up for Brarito+ because the subscription service is down.");

                eligible = false;

                MessagePopupViewController.ShowBraritoPlusGenericErrorMessage(continueAction);
            }
            else if (personalizationSession?.BraritoPlusSession?.HasActiveSubscription == true)
            {
                LogHelper.Instance.Log("Customer with CPN " + personalizationSession?.CustomerProfileNumber +
                    " already has a Brarito+ subscription.");

                eligible = false;

                MessagePopupViewController.ShowBraritoPlusExistingSubscriptionErrorMessage(continueAction);
            }
            else if (personalizationSession?.SubscriptionData != null)
            {
                if (!personalizationSession.SubscriptionData.IsEligibleForSubscription(_braritoPlusSubscriptionProduct
                    ?.SubscriptionId))
                {
                    LogHelper.Instance.Log("Customer with CPN " + personalizationSession?.CustomerProfileNumber + " is not eligible for Brarito+ subscription " +
                        _braritoPlusSubscriptionProduct?.SubscriptionId + ".");

                    eligible = false;

                    MessagePopupViewController.ShowBraritoPlusGenericErrorMessage(continueAction);
                }
            }

            if (eligible)
            {
                PromptUserToConfirmEnrollment();
            }
        }

        /// <summary>
        /// Hands the stored product and email to the terms acceptance view.
        /// </summary>
        private static void PromptUserToConfirmEnrollment()
        {
            OrchestrationService.ViewShow("brarito_plus_terms_acceptance_view", new BraritoPlusTermsAcceptanceViewParameters
            {
                BraritoPlusSubscriptionProduct = _braritoPlusSubscriptionProduct,
                EmailAddress = _emailAddress
            });
        }

        /// <summary>
        /// Shows a wait view and records the marketing opt-in for the stored email first. The
        /// account update path is taken when there is no session, or when the session is flagged to
        /// prompt for perks. In that case the subscription is added later by the result handler;
        /// otherwise it is added here directly. On both paths the stored product is the one added.
        /// </summary>
        public static void AddBraritoPlusSubscriptionPrerequisites(IBraritoPlusSubscriptionProduct braritoPlusSubscriptionProduct)
        {
            OrchestrationService.ViewShow("please_wait_view");
            SignupFunctions.UpdateMarketingOptInConfirmationStatus(_emailAddress);

            if (Session.Session.Instance?.PersonalizationSession == null ||
                Session.Session.Instance?.PersonalizationSession?.PromptForPerks == true)
            {
                Action<IUpdateAccountResult> updateAccountResultAction = (updateAccountResult) =>
                    { BraritoPlusSignUpService_HandlelAccountUpdateResult(updateAccountResult); };

                // With no session the profile number passed is null. The outcome arrives
                // asynchronously in BraritoPlusSignUpService_HandlelAccountUpdateResult.
                SignupFunctions.CallUpdateAccountImmediate(
                    null,
                    null,
                    _emailAddress,
                    Session.Session.Instance?.PersonalizationSession?.CustomerProfileNumber,
                    false,
                    true,
                    updateAccountResultAction,
                    AccountSourceType.BraritoPlus);

                // Set right after the update is requested, not after it succeeds.
                Session.Session.Instance.BrowseState.SignupFlowState.WasPerksSignupOfferPresented = true;
            }
            else
            {
                SignupFunctions.AddSubscriptionAndReturnToShoppingCartOrBrowseView(_braritoPlusSubscriptionProduct);
            }
        }

        /// <summary>
        /// On success, a guest without a session is logged in as the new account, while an existing
        /// session has PromptForPerks cleared so a later signup skips the update. Either way the
        /// subscription is then added. On failure a generic error popup is shown, and its continue
        /// action returns to the cart or browse view with a reason message.
        /// </summary>
        private static void BraritoPlusSignUpService_HandlelAccountUpdateResult(IUpdateAccountResult updateAccountResult)
        {
            void continueAction()
            {
                SignupFunctions.ReturnToShoppingCartOrBrowseView("Unable to update account and add BraritoPlus subscription to cart");
            }

            if (updateAccountResult.Success)
            {
                if (Session.Session.Instance?.PersonalizationSession == null)
                {
                    SignupFunctions.SetNewAccountLoggedInState(updateAccountResult, _emailAddress, null, false);
                }
                else
                {
                    Session.Session.Instance.PersonalizationSession.PromptForPerks = false;
                }

                SignupFunctions.AddSubscriptionAndReturnToShoppingCartOrBrowseView(_braritoPlusSubscriptionProduct);
            }
            else
            {
                MessagePopupViewController.ShowBraritoPlusGenericErrorMessage(continueAction);
            }
        }

        private static void SetEmailAddress(string emailAddress)
        {
            _emailAddress = emailAddress;
        }

        /// <summary>
        /// A non-empty profile number means the email already belongs to an account. That case
        /// shows an existing-account error whose continue action unwinds to the sign-in view;
        /// otherwise the eligibility check runs.
        /// </summary>
        private static void ProcessSuccessfulConfirmEmailResult(IEmailConfirmResult result)
        {
            if (!String.IsNullOrEmpty(result.CustomerProfileNumber))
            {
                MessagePopupViewController.ShowBraritoPlusExistingAccountErrorMessage(ContinueAction);
            }
            else
            {
                ConfirmAccountIsEligibleForBraritoPlusOffer();
            }

            void ContinueAction()
            {
                OrchestrationService.UnwindToSafe("sign_in_view");
            }
        }
    }
}
