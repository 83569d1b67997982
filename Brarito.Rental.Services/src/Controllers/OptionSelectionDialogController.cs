/*
 * Drives a dialog offering several options. ConfigureDialog pauses the idle timer and starts a
 * dialog timeout that navigates back. It then fills the view model from the caller's parameters,
 * sizes the dialog by button count and hooks up speech. LeaveDialog undoes the timer work: it
 * stops and removes the dialog timer and restarts the idle timer. The timer name appears in both
 * places and must stay the same.
 */
using System.Windows;

using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Core;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.Services.Controllers
{
    public class OptionSelectionDialogController : BaseViewController
    {
        public static void ConfigureDialog(OptionSelectionDialogInfo parameter) {
            
            // The idle timer is paused while the dialog is open; LeaveDialog restarts it.
            StopIdleTimer();
            CreateAndStartTimer();

            var dialog = GetViewUserControl();
            if (dialog != null)
            {
                // An existing model on the view is reused. Any field not set below, such as a
                // speech factory set while speech was enabled, keeps its earlier value.
                var viewModel = GetViewModel() ?? new OptionSelectionDialogViewModel();
                viewModel.HeaderText = parameter.HeaderText;
                viewModel.DescriptionText = parameter.DescriptionText;
                viewModel.CancelButtonText = parameter.CancelButtonText;
                viewModel.CancelCommand = parameter.CancelCommand;
                viewModel.ButtonData = parameter.ButtonData;

                // Exactly three buttons gives a width of 920. Any other count, or a null list,
                // gives 720.
                if (viewModel.ButtonData?.Count == 3)
                {
                    viewModel.DialogWidth = 920;
                }
                else
                {
                    viewModel.DialogWidth = 720;
                }

                ConfigureTTS(viewModel);
                dialog.DataContext = viewModel;
            }
        }

        private static void ConfigureTTS(OptionSelectionDialogViewModel viewModel) {
            var ttsService = ServiceLocator.Instance.GetService<ITextToSpeechService>();
            if (ttsService?.TTSEnabled == true)
            {
                viewModel.OnGetSpeechControl = () =>
                {
                    // GetViewModel is passed as a delegate, so the speech text reads whatever
                    // model is on the view each time it refreshes.
                    return OptionSelectionDialogViewTextToSpeech.GetSpeechControl(GetViewModel);
                };
            }
        }

        /// <summary>
        /// Returns null when there is no view control or its DataContext is not this model type.
        /// </summary>
        private static OptionSelectionDialogViewModel GetViewModel() {
            var viewUserControl = GetViewUserControl();
            if (viewUserControl != null)
            {
                return viewUserControl.DataContext as OptionSelectionDialogViewModel;
            }
            return null;
        }

        private static void CreateAndStartTimer() {
            var timerService = ServiceLocator.Instance.GetService<ITimerService>();
            // The timeout comes from OrchestrationService's "medium" setting, with 15000 passed as
            // the second argument. The same value is reported in the timeout analytics event.
            var timeOut = OrchestrationService.TTSGetTimeout("medium", 15000);
            timerService?.CreateTimer("OptionSelectionDialogViewTimer", timeOut, timeOut, o =>
            {
                AnalyticsService?.AddTimeoutEvent(timeOut);
                // A timeout records the event and navigates back. It does not run the dialog's
                // CancelCommand.
                OrchestrationService.ViewGoBackSafe("OptionSelectionDialogViewController time out");
            })?.Start();
        }

        /// <summary>
        /// The timer is stopped before it is removed, both by the name used in CreateAndStartTimer.
        /// </summary>
        private static void StopAndRemoveTimer() {
            var timerService = ServiceLocator.Instance.GetService<ITimerService>();
            timerService?.GetTimer("OptionSelectionDialogViewTimer")?.Stop();
            timerService?.RemoveTimer("OptionSelectionDialogViewTimer");
        }

        public static void LeaveDialog() {
            StopAndRemoveTimer();
            StartIdleTimer(false);
        }
    }
}
