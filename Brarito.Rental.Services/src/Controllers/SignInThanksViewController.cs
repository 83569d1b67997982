/*
 * Shows a thank-you message after sign-in with the email partly masked, then leaves by itself
 * after a delay. ConfigureView binds the message and starts a named timer from the parameters.
 * When the timer fires, the view goes back and the caller's continue action runs. LeaveView stops
 * and removes that timer; the idle timer is stopped on entry and is not restarted here.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.UI;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using Brarito.Rental.UI.Views;
using System;

namespace Brarito.Rental.Services.Controllers
{
    public class SignInThanksViewController : BaseViewController
    {
        /// <summary>
        /// The name the view is shown by.
        /// </summary>
        public const string ViewName = "sign_in_thanks_view";

        public static void ConfigureView(SignInThanksViewParameters parameters)
        {
            var view = GetViewUserControl();
            if (view != null)
            {
                StopIdleTimer();
                SetCurrentUICulture();

                var viewModel = new SignInThanksViewModel
                {
                    MessageText = string.Format(Resources.sign_in_thanks_message, ObfuscateEmailAddress(parameters.EmailAddress)),
                    ThanksText = Resources.sign_in_thanks_text
                };
                view.DataContext = viewModel;
                CreateAndStartTimer(parameters.ContinueAction, parameters.DelaySeconds, parameters.PopOnlyOnViewGoBack);
            }
        }

        /// <summary>
        /// Keeps the first two characters and everything from the first '@' on, and replaces the
        /// characters between with asterisks. With '@' at index 6, indexes 2 to 5 become four
        /// asterisks. With '@' at index 2 or less, or with no '@' at all (index -1), the text is
        /// returned unchanged; null or empty input gives an empty string.
        /// </summary>
        private static string ObfuscateEmailAddress(string emailAddress)
        {
            if (string.IsNullOrEmpty(emailAddress))
            {
                return string.Empty;
            }

            var result = emailAddress;
            var indexOfAt = emailAddress.IndexOf('@');
            if (indexOfAt > 2)
            {
                result = emailAddress.Substring(0, 2) +
                         new string('*', indexOfAt - 2) +
                         emailAddress.Substring(indexOfAt);
            }

            return result;
        }

        public static void LeaveView()
        {
            StopAndRemoveTimer();
        }

        private static void CreateAndStartTimer(Action continueAction, int delaySeconds, bool popOnly)
        {
            var timerService = ServiceLocator.Instance.GetService<ITimerService>();
            // Seconds become milliseconds, so 5 gives 5000; the same value is used for both timing
            // arguments and in the timeout event.
            int timeOut = delaySeconds * 1000;
            var timer = timerService?.CreateTimer("SignInThanksViewTimer", timeOut, timeOut, (o) =>
            {
                AnalyticsService?.AddTimeoutEvent(timeOut);

                // The view goes back first, passing popOnly, and the continue action runs after
                // that.
                OrchestrationService.ViewGoBackSafe("SignInThanksViewTimeout", popOnly);
                continueAction?.Invoke();
            });
            timer?.Start();
        }

        private static void StopAndRemoveTimer()
        {
            var timerService = ServiceLocator.Instance.GetService<ITimerService>();
            var timer = timerService?.GetTimer("SignInThanksViewTimer");
            timer?.Stop();
            timerService?.RemoveTimer("SignInThanksViewTimer");
        }
    }
}
