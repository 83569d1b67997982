/*
 * Shows the confirmation screen after a lead-generation opt-in and leaves it through the continue
 * action passed in its parameters. Configuring the view starts an 8-second timer and stores that
 * action in a static field; the timer or the Got It button then invokes it.
 * LeaveLeadGenerationOfferConfirmationView stops and removes the timer by name, so it cannot fire
 * after the view has been left.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Views;
using System;
using System.Windows;

namespace Brarito.Rental.Services.Controllers
{
    public class LeadGenerationOfferConfirmationViewController : BaseViewController
    {
        #region Fields
        /// <summary>
        /// This is the action handed over by the offer flow. Because the field is static, each
        /// configuration replaces it, and it is null when the parameters are null.
        /// </summary>
        private static Action _continueAction;
        #endregion Fields

        #region Methods
        public static void ConfigureLeadGenerationOfferConfirmationView(LeadGenerationOfferConfirmationViewParameters leadGenerationOfferConfirmationViewParameters)
        {
            // The timer starts before the control is checked, so it runs even when no view control
            // is found.
            CreateAndStartTimer();
            FrameworkElement viewUserControl = GetViewUserControl();
            if (viewUserControl != null)
            {
                LeadGenerationOfferConfirmationViewModel leadGenerationOfferConfirmationViewModel = new LeadGenerationOfferConfirmationViewModel();

                _continueAction = leadGenerationOfferConfirmationViewParameters?.ContinueAction;

                leadGenerationOfferConfirmationViewModel.OnGotItButtonClicked += LeadGenerationOfferConfirmationViewModel_OnGotItButtonClicked;

                viewUserControl.DataContext = leadGenerationOfferConfirmationViewModel;
            }
        }

        public static void LeaveLeadGenerationOfferConfirmationView()
        {
            StopAndRemoveTimer();
        }

        private static void CreateAndStartTimer()
        {
            // Milliseconds. This value is passed as both timing arguments and reported to
            // analytics on timeout.
            int timeOut = 8000;

            ServiceLocator.Instance.GetService<ITimerService>()?.CreateTimer("LeadGenerationOfferConfirmationViewTimer", timeOut, timeOut, (o) =>
            {
                AnalyticsService?.AddTimeoutEvent(timeOut);

                _continueAction?.Invoke();
            })?.Start();
        }

        private static void StopAndRemoveTimer()
        {
            ITimerService timerService = ServiceLocator.Instance.GetService<ITimerService>();
            ITimer leadGenerationOfferConfirmationViewTimer = timerService?.GetTimer("LeadGenerationOfferConfirmationViewTimer");

            leadGenerationOfferConfirmationViewTimer?.Stop();
            timerService?.RemoveTimer("LeadGenerationOfferConfirmationViewTimer");
        }

        private static void LeadGenerationOfferConfirmationViewModel_OnGotItButtonClicked()
        {
            AnalyticsService?.AddButtonPressEvent("LeadGenerationOfferConfirmationGotItButton", null);

            // The button and the timeout both invoke the same stored action.
            _continueAction?.Invoke();
        }
        #endregion Methods
    }
}
