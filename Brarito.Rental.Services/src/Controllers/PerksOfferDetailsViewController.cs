/*
 * Shows the details of a single perks offer taken from a list item. ConfigurePerksOfferDetailsView
 * pauses the idle timer and starts a long timeout that navigates back. It then builds a fresh view
 * model, adding progress and date-range text only when the item's data allows. It also wires the
 * cancel handler and speech. LeavePerksOfferDetailsView stops and removes the timer and restarts
 * the idle timer. A cancel, from the button event, records analytics and navigates back.
 */
using System.Windows;

using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Core;
using Brarito.Rental.UI.Properties;
using Brarito.Rental.UI.Models;


namespace Brarito.Rental.Services.Controllers {

    public class PerksOfferDetailsViewController : BaseViewController
    {

        public static void ConfigurePerksOfferDetailsView(PerksOfferListItemModel perksOfferModel) {

            // The idle timer is paused while the details are shown; LeavePerksOfferDetailsView
            // restarts it.
            StopIdleTimer();
            CreateAndStartTimer();

            var perksOfferDetailsView = GetViewUserControl();
            if (perksOfferDetailsView != null)
            {
                // A new model is made on every call, so the cancel handler below is subscribed
                // once per model.
                var viewModel = new PerksOfferDetailsViewModel();
                viewModel.OfferValueText = perksOfferModel.OfferValueText;
                viewModel.OfferUnitsText = perksOfferModel.OfferUnitsText;
                // Progress text needs all three values present, MaxValue above 0, and
                // RemainderValue above 0 and no greater than MaxValue. For example, current 3,
                // remainder 2 and max 5 give "3 down, 2 more to go". A remainder of 0 leaves
                // ProgressText unset, and the speech text then skips it.
                if (perksOfferModel.CurrentValue.HasValue
                    && perksOfferModel.RemainderValue.HasValue
                    && perksOfferModel.MaxValue.HasValue
                    && perksOfferModel.MaxValue > default(int)
                    && perksOfferModel.RemainderValue > default(int)
                    && perksOfferModel.RemainderValue <= perksOfferModel.MaxValue)
                {
                    viewModel.ProgressText = string.Format("{0} down, {1} more to go", perksOfferModel.CurrentValue.Value, perksOfferModel.RemainderValue.Value);
                }
                // CurrentValue and MaxValue are copied whether or not the progress check passed.
                viewModel.CurrentValue = perksOfferModel.CurrentValue;
                viewModel.MaxValue = perksOfferModel.MaxValue;
                viewModel.NameText = perksOfferModel.Name;
                viewModel.DescriptionText = perksOfferModel.Description;
                // The date range appears only when both dates exist, formatted as MM/dd/yyyy.
                // Otherwise the text is unset and not spoken.
                if (perksOfferModel.StartDate.HasValue && perksOfferModel.EndDate.HasValue)
                {
                    viewModel.DateRangeText = string.Format("From {0:MM/dd/yyyy} to {1:MM/dd/yyyy}", perksOfferModel.StartDate.Value, perksOfferModel.EndDate.Value);
                } 
                viewModel.LegalInformationText = perksOfferModel.LegalInformation;
                viewModel.CancelButtonText = Rental.UI.Properties.Resources.cancel_button;
                viewModel.OnCancelButtonClicked += new System.Action(PerksOfferDetailsViewModel_OnCancelButtonClicked);

                ConfigureTTS(viewModel);
                // The model is attached last. The speech factory reads it back through
                // GetPerksOfferDetailsViewModel.
                perksOfferDetailsView.DataContext = viewModel;
            }
        }

        public static void LeavePerksOfferDetailsView() {
            StopAndRemoveTimer();
            StartIdleTimer(false);
        }

        /// <summary>
        /// Returns null when there is no view control or its DataContext is not this model type.
        /// </summary>
        private static PerksOfferDetailsViewModel GetPerksOfferDetailsViewModel() {
            var viewUserControl = GetViewUserControl();
            if (viewUserControl != null)
            {
                return viewUserControl.DataContext as PerksOfferDetailsViewModel;
            }
            return null;
        }

        private static void ConfigureTTS(PerksOfferDetailsViewModel perksOfferDetailsViewModel) {
            var ttsService = ServiceLocator.Instance.GetService<ITextToSpeechService>();
            if (ttsService?.TTSEnabled == true)
            {
                perksOfferDetailsViewModel.OnGetSpeechControl = () =>
                {
                    return PerksOfferDetailsViewTextToSpeech.GetSpeechControl(GetPerksOfferDetailsViewModel);
                };
            }
        }

        private static void CreateAndStartTimer() {
            var timerService = ServiceLocator.Instance.GetService<ITimerService>();
            // Uses OrchestrationService's "long" timeout with 40000 as the second argument. The
            // same value is reported in the timeout analytics event.
            var timeOut = OrchestrationService.TTSGetTimeout("long", 40000);
            timerService?.CreateTimer("PerksOfferDetailsViewTimer", timeOut, timeOut, o =>
            {
                AnalyticsService?.AddTimeoutEvent(timeOut);
                OrchestrationService.ViewGoBackSafe("PerksOfferDetailsViewController time out");
            })?.Start();
        }

        /// <summary>
        /// The timer is stopped before it is removed, both by the name used in CreateAndStartTimer.
        /// </summary>
        private static void StopAndRemoveTimer() {
            var timerService = ServiceLocator.Instance.GetService<ITimerService>();
            timerService?.GetTimer("PerksOfferDetailsViewTimer")?.Stop();
            timerService?.RemoveTimer("PerksOfferDetailsViewTimer");
        }

        /// <summary>
        /// Runs when the model raises OnCancelButtonClicked: it records the cancel press, then
        /// navigates back.
        /// </summary>
        private static void PerksOfferDetailsViewModel_OnCancelButtonClicked() {
            AnalyticsService?.AddButtonPressEvent("PerksOfferDetailsCancel");
            OrchestrationService.ViewGoBackSafe("PerksOfferDetailsViewCancel");
        }

    }

}
