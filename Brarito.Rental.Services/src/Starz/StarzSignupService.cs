/*
 * Runs a kiosk Starz subscription signup. It gets the customer's email from a logged-in
 * personalization session or through the email-entry keyboard flow, checks the account's
 * eligibility, and then shows the terms acceptance view. AddStarzSubscriptionPrerequisites is the
 * public step after that: it updates the account when needed and adds the subscription to the
 * cart. Progress is kept in static fields, so StartStarzSignup must run first, and each new call
 * to it replaces the stored product.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.Configuration.Enums;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Personalization;
using Brarito.Rental.Services.Controllers;
using Brarito.Rental.Services.Session;
using Brarito.Rental.UI.Controls;
using System;

namespace Brarito.Rental.Services.Starz
{
    public class StarzSignupService
    {
        /// <summary>
        /// Set from the session login email or by the SetEmailAddress callback, then read by the
        /// terms view, the marketing opt-in update and the account update.
        /// </summary>
        private static string _emailAddress;
        /// <summary>
        /// The subscription added to the cart always comes from this field, whichever product is
        /// passed to AddStarzSubscriptionPrerequisites.
        /// </summary>
        private static IStarzSubscriptionProduct _starzSubscriptionProduct;
        private const string IdleTimerName = "starz_signup_idle_timer";

        /// <summary>
        /// The entry point of the flow. A logged-in customer goes straight to the eligibility
        /// checks; anyone else is sent to email entry first.
        /// </summary>
        public static void StartStarzSignup(IStarzSubscriptionProduct starzSubscriptionProduct)
        {
            _starzSubscriptionProduct = starzSubscriptionProduct;

            IPersonalizationSession personalizationSession = Session.Session.Instance?.PersonalizationSession;

            // The comparison with true treats a missing session, as well as a false flag, as not
            // logged in.
            if (personalizationSession?.IsLoggedIn == true)
            {
                // already logged in, continue
                _emailAddress = personalizationSession.LoginEmailAddress;
                ConfirmAccountIsEligibleForStarzOffer();
                return;
            }

            // The callbacks let the email flow store the entered address and resume this flow once
            // the email is confirmed.
            SignupFunctions.ShowEnterEmailView(new SignupFunctions.EmailEntryInfo()
            {
                IdleTimerName = IdleTimerName,
                SetEmailAddressAction = SetEmailAddress,
                ProcessSuccessfulConfirmEmailResult = ProcessSuccessfulConfirmEmailResult,
                KeyboardMode = KeyboardMode.MixEmailLowercaseNoRestrictions,
                KeyboardViewName = "keyboard_starz_signup_view"
            });
        }

        /// <summary>
        /// The checks run in order: service down, then an existing active Starz subscription, then
        /// ineligibility for this product. The first that matches shows its popup, which returns to
        /// the cart or browse view. With no session, or no SubscriptionData, signup continues.
        /// </summary>
        private static void ConfirmAccountIsEligibleForStarzOffer()
        {
            bool continueSignUp = true;

            IPersonalizationSession personalizationSession = Session.Session.Instance?.PersonalizationSession;
            if (personalizationSession != null)
            {
                if (personalizationSession?.SubscriptionData?.SubscriptionServiceIsDown == true)
                {
                    continueSignUp = false;
                    MessagePopupViewController.ShowStarzGenericErrorMessage(() => SignupFunctions.ReturnToShoppingCartOrBrowseView());
                }
                else if (personalizationSession?.SubscriptionData?.HasActiveStarzSubscription == true)
                {
                    continueSignUp = false;
                    MessagePopupViewController.ShowStarzExistingSubscriptionErrorMessage(() => SignupFunctions.ReturnToShoppingCartOrBrowseView());
                }
                else if (personalizationSession?.SubscriptionData != null)
                {
                    // If no product is stored, a null SubscriptionId is passed to the eligibility
                    // check.
                    if (!personalizationSession.SubscriptionData.IsEligibleForSubscription(_starzSubscriptionProduct?.SubscriptionId))
                    {
                        continueSignUp = false;
                        MessagePopupViewController.ShowStarzEligibilityErrorMessage(() => SignupFunctions.ReturnToShoppingCartOrBrowseView());
                    }
                }
            }                

            if (continueSignUp)
            {
                PromptUserToConfirmEnrollment();
            }
        }

        /// <summary>
        /// The terms view gets the product and email as StarzTermsAcceptanceViewParameters, which
        /// its view definition passes to the controller on entry.
        /// </summary>
        private static void PromptUserToConfirmEnrollment()
        {
            OrchestrationService.ViewShow("starz_terms_acceptance_view", new StarzTermsAcceptanceViewParameters()
            {
                StarzSubscriptionProduct = _starzSubscriptionProduct,
                EmailAddress = _emailAddress
            });
        }

        /// <summary>
        /// With no session, or a session still flagged PromptForPerks, the account is created or
        /// updated before the subscription is added. Otherwise the subscription is added at once.
        /// </summary>
        public static void AddStarzSubscriptionPrerequisites(IStarzSubscriptionProduct starzSubscriptionProduct)
        {
            OrchestrationService.ViewShow("please_wait_view");

            SignupFunctions.UpdateMarketingOptInConfirmationStatus(_emailAddress);

            if (Session.Session.Instance?.PersonalizationSession == null || Session.Session.Instance?.PersonalizationSession?.PromptForPerks == true)
            {
                Action<IUpdateAccountResult> updateAccountCompleteAction = (IUpdateAccountResult updateAccountResult) => { StarzSignUpService_HandlelAccountUpdateResult(updateAccountResult); };
                // With no session the profile number is null, and the completion callback decides
                // between the new-account and existing-account handling.
                SignupFunctions.CallUpdateAccountImmediate(null, null, _emailAddress, Session.Session.Instance?.PersonalizationSession?.CustomerProfileNumber, false, true, updateAccountCompleteAction, AccountSourceType.Starz);
                Session.Session.Instance.BrowseState.SignupFlowState.WasPerksSignupOfferPresented = true;
            }
            else
            {
                SignupFunctions.AddSubscriptionAndReturnToShoppingCartOrBrowseView(_starzSubscriptionProduct); 
            }
        }

        /// <summary>
        /// On success, a customer with no session gets a new logged-in state. An existing session
        /// has PromptForPerks cleared, so later signups skip the update. Both then add the
        /// subscription. On failure, a generic error popup returns to the cart or browse view.
        /// </summary>
        private static void StarzSignUpService_HandlelAccountUpdateResult(IUpdateAccountResult updateAccountResult)
        {
            if (updateAccountResult.Success)
            {
                if (Session.Session.Instance?.PersonalizationSession == null)
                {
                    SignupFunctions.SetNewAccountLoggedInState(updateAccountResult, _emailAddress);
                }
                else
                {
                    Session.Session.Instance.PersonalizationSession.PromptForPerks = false;
                }

                SignupFunctions.AddSubscriptionAndReturnToShoppingCartOrBrowseView(_starzSubscriptionProduct);
            }
            else
            {
                MessagePopupViewController.ShowStarzGenericErrorMessage(() => SignupFunctions.ReturnToShoppingCartOrBrowseView("Unable to update account and add Starz subscription to cart"));
            }
        }

        // Action for SignupFunctions.EmailEntryInfo.SetEmailAddressAction
        private static void SetEmailAddress(string emailAddress)
        {
            _emailAddress = emailAddress;
        }

        // Action for SignupFunctions.EmailEntryInfo.ProcessSuccessfulConfirmEmailResult
        private static void ProcessSuccessfulConfirmEmailResult(IEmailConfirmResult result)
        {
            // A non-empty profile number means the email already has an account, so the customer
            // is sent back to sign in rather than creating a duplicate.
            if (!string.IsNullOrEmpty(result.CustomerProfileNumber))
            {
                MessagePopupViewController.ShowStarzExistingAccountErrorMessage(() => OrchestrationService.UnwindToSafe("sign_in_view", true));
            }
            else
            {
                ConfirmAccountIsEligibleForStarzOffer();
            }
        }
    }
}
