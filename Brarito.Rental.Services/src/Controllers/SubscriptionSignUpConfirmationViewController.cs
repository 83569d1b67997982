/*
 * Sets up the confirmation screen shown after a subscription sign-up. It picks title and message
 * texts by whether the customer is new in this session, and binds the model to the view.
 * Completion can come from an auto-continue timer or from the "Got it" button. Both paths end in
 * ContinueAction, which a static lock and the model's HasActionExecuted flag let run only once.
 * That single run navigates back, stops and removes the named timer, and invokes the
 * caller-supplied continue action.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.UI;
using Brarito.Rental.UI.Models;
using System;
using System.Windows;
using Brarito.Core;
using Brarito.Rental.Model.KioskProduct;

namespace Brarito.Rental.Services.Controllers
{
    public class SubscriptionSignUpConfirmationViewController : BaseViewController
    {
        public static void ConfigureSubscriptionSignUpConfirmationView(SubscriptionSignUpConfirmationViewParameters subscriptionSignUpConfirmationViewParameters)
        {
            // When there is no view control, nothing is configured and no timer is started.
            var control = GetViewUserControl();
            if (control != null)
            {
                // The parameters may be null, and then the product and continue action stay null.
                // ConfigureText then logs instead of filling texts.
                var model = new SubscriptionSignUpConfirmationViewModel
                {
                    SubscriptionProduct = subscriptionSignUpConfirmationViewParameters?.SubscriptionProduct,
                    ContinueAction = subscriptionSignUpConfirmationViewParameters?.ContinueAction
                };

                ConfigureText(model);

                CreateTimer();

                // The lambda's unqualified ContinueAction resolves to this class's static method,
                // not the model property. That way the button and the timer share the same
                // once-only guard.
                model.GotItButtonCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), () => GotItButtonCommand_Execute(ContinueAction), null);

                control.DataContext = model;
            }
        }

        private static void ConfigureText(SubscriptionSignUpConfirmationViewModel subscriptionSignUpConfirmationViewModel)
        {
            // The culture is set before any resource string below is read, so the texts come from
            // the current UI culture.
            OrchestrationService.SetCurrentUICulture();

            // "== true" turns a missing session or personalization session into false, so that
            // case is handled as an existing customer.
            var newCustomer = Session.Session.Instance?.PersonalizationSession?.IsCPNewInThisSession == true;

            subscriptionSignUpConfirmationViewModel.BraritoPlusExistingCustomerTextVisibility = newCustomer ? Visibility.Collapsed : Visibility.Visible;
            subscriptionSignUpConfirmationViewModel.BraritoPlusNewCustomerTextVisibility = newCustomer ? Visibility.Visible : Visibility.Collapsed;

            // Existing customers only get a title and the first message, and the other texts keep
            // their defaults. Non-Plus products get no texts at all, only a log entry.
            if (subscriptionSignUpConfirmationViewModel?.SubscriptionProduct is IBraritoPlusSubscriptionProduct)
            {
                if (newCustomer)
                {
                    subscriptionSignUpConfirmationViewModel.TitleText1 = UI.Properties.Resources.brarito_plus_signup_confirmation_new_customer_title;
                    subscriptionSignUpConfirmationViewModel.MessageText1 = UI.Properties.Resources.brarito_plus_signup_confirmation_new_customer_message_1;
                    subscriptionSignUpConfirmationViewModel.MessageText2 = UI.Properties.Resources.brarito_plus_signup_confirmation_new_customer_message_2;
                    subscriptionSignUpConfirmationViewModel.SubMessageText = UI.Properties.Resources.brarito_plus_signup_confirmation_new_customer_submessage_1;
                    subscriptionSignUpConfirmationViewModel.SubMessageText2 = UI.Properties.Resources.brarito_plus_signup_confirmation_new_customer_submessage_2;
                }
                else
                {
                    subscriptionSignUpConfirmationViewModel.TitleText1 = UI.Properties.Resources.brarito_plus_signup_confirmation_existing_customer_title;
                    subscriptionSignUpConfirmationViewModel.MessageText1 = UI.Properties.Resources.brarito_plus_signup_confirmation_existing_customer_message_1;
                }
            }
            else
            {
                LogHelper.Instance.Log($"Error in {nameof(Brarito.Rental.UI.Properties.Resources.subscription_sign_up_confirmation_view)}: Unable to find subscription product.");
            }

            // The button text is set on every path, including the one that logs a missing product.
            subscriptionSignUpConfirmationViewModel.ContinueButtonText = UI.Properties.Resources.got_it_button.ToUpper();
        }

        private static void CreateTimer()
        {
            // get timeout
            var timeoutAmount = 8000;
            var ttsService = ServiceLocator.Instance.GetService<ITextToSpeechService>();
            if (ttsService != null)
            {
                // Without a text-to-speech service the timeout stays 8000. Otherwise GetTimeout
                // decides it, given "shorter" and 8000.
                timeoutAmount = ttsService.GetTimeout("shorter", timeoutAmount);
            }

            var timerService = ServiceLocator.Instance.GetService<ITimerService>();
            // The same value is passed twice to CreateTimer, and the timer is registered under
            // Constants.TimerName so ContinueAction can find it later.
            var timer = timerService?.CreateTimer(Constants.TimerName, timeoutAmount, timeoutAmount, (state) =>
            {
                // ContinueAction removes this timer on its first run, and any later tick finds
                // HasActionExecuted already true.
                ContinueAction();
            });

            timer?.Start();
        }

        private static void ContinueAction()
        {
            var model = GetViewModel<SubscriptionSignUpConfirmationViewModel>();
            if (model != null)
            {
                // The lock and flag together stop a timer tick and a button press that arrive
                // close together from both navigating.
                lock (lockObject)
                {
                    if (!model.HasActionExecuted)
                    {
                        model.HasActionExecuted = true;
                        // The flag is set before navigating back, then the timer is torn down, and
                        // the caller's action runs last.
                        OrchestrationService.ViewGoBackSafe("Subscription sign up confiration view continue", false);

                        var timerService = ServiceLocator.Instance.GetService<ITimerService>();
                        var timer = timerService.GetTimer(Constants.TimerName);
                        timer?.Stop();
                        timerService?.RemoveTimer(Constants.TimerName);

                        model?.ContinueAction();
                    }
                }
            }
        }

        private static void GotItButtonCommand_Execute(Action continueAction)
        {
            // The press is recorded before continuing, and the null-conditional covers a missing
            // analytics service.
            AnalyticsService?.AddButtonPressEvent("SubscriptionSignUpConfirmationGotItButton", null);

            continueAction?.Invoke();
        }

        /// <summary>
        /// Static, so one lock is shared by every configuration of this view.
        /// </summary>
        private static object lockObject = new object();

        private class Constants
        {
            /// <summary>
            /// Creation, lookup and removal all use this one name, so they refer to the same timer.
            /// </summary>
            public const string TimerName = "subscription_signup_confirmation_timer";
        }
    }
}
