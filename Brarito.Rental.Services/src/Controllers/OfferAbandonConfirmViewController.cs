/*
 * Shows a confirmation screen after an offer is skipped and then runs the caller's continue
 * action. ConfigureView stores that action in a static field and builds the view model. The
 * model's message depends on whether the item is already in the cart. ConfigureView also attaches
 * a speech control when text-to-speech is enabled and starts a named timeout. The OK button, the
 * ENTER key in speech mode and the timer expiry all lead to ExecuteCallback. Under a lock,
 * ExecuteCallback navigates back and invokes the stored action at most once per view model.
 * LeaveView drops the timer by the same name.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.Environment;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Core;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using Brarito.Rental.UI.Views;

using EnvironmentLockHelper = Brarito.KioskEngine.Environment.LockHelper;
using UIDynamicRouting = Brarito.Rental.UI.DynamicRouting;

namespace Brarito.Rental.Services.Controllers {
    public class OfferAbandonConfirmViewController : BaseViewController {
        /// <summary>
        /// Static, so each ConfigureView call replaces any action still pending from an earlier
        /// showing.
        /// </summary>
        private static Action _continueAction;
        /// <summary>
        /// The same name creates the timer in ConfigureView and removes it in LeaveView, so both
        /// uses must stay identical.
        /// </summary>
        private const string _offerAbandonConfirmViewTimerName = "OfferAbandonConfirmTimer";
        /// <summary>
        /// Guards the check-and-set of CallbackExecuted, so an OK press and a timer expiry arriving
        /// together cannot both run the callback.
        /// </summary>
        private static object _lock = new object();

        public static void ConfigureView(OfferAbandonConfirmInfo parameters) {
            _continueAction = parameters.ContinueAction;
            // The continue action is stored before this check, so it is replaced even when no view
            // control is found and no timer is started.
            FrameworkElement viewUserControl = GetViewUserControl();
            if (viewUserControl != null) {
                OrchestrationService.SetCurrentUICulture();

                var viewModel = new OfferAbandonConfirmModel();
                // This command is the single OK path: the button binds to it, and the speech ENTER
                // key calls it too.
                viewModel.OkButtonCommand = UIDynamicRouting.RegisterRoutedCommand(new Rental.UI.DynamicRoutedCommand(), () => {
                    OkayButtonClickedAction();
                });

                PopulateModelText(viewModel, parameters);
                ConfigureTTS(viewModel);
                viewUserControl.DataContext = viewModel;

                var ttsService = ServiceLocator.Instance.GetService<ITextToSpeechService>();
                // With speech enabled the screen waits 35000 instead of 15000 before continuing on
                // its own. The same value is passed as both timer arguments.
                var timerLength = (ttsService != null) && ttsService.TTSEnabled
                ? 35000
                : 15000;
                var offerAbandonTimer = ServiceLocator.Instance.GetService<ITimerService>()?.CreateTimer(_offerAbandonConfirmViewTimerName, timerLength, timerLength, o => {
                    LogHelper.Instance.Log("offer_abandon_confirm_view_timer executed");
                    // A timeout passes false, so it skips only the button-press analytics. It
                    // still navigates back and runs the continue action, just as OK does.
                    ExecuteCallback(false);
                });
                offerAbandonTimer?.Start();
            }
        }

        private static void OkayButtonClickedAction() {
            ExecuteCallback(true);
        }

        /// <summary>
        /// fromOkayButton decides only whether a button-press analytics event is recorded; the rest
        /// of the flow is the same.
        /// </summary>
        private static void ExecuteCallback(bool fromOkayButton) {
            var viewModel = GetViewModel<Rental.UI.Models.OfferAbandonConfirmModel>();
            // The model is looked up again rather than captured. If it can no longer be found,
            // nothing runs, including the continue action.
            if (viewModel != null) {
                // action should only execute ONCE
                EnvironmentLockHelper.TryLockObject(_lock, () => {
                    // Once the flag is set, any later OK press or timer expiry that reaches here
                    // only logs.
                    if (!viewModel.CallbackExecuted) {
                        viewModel.CallbackExecuted = true;

                        if (fromOkayButton)
                            AnalyticsService?.AddButtonPressEvent("OfferAbandonConfirmOK");

                        // Navigation back happens before the continue action, so the action runs
                        // after this view has been left.
                        OrchestrationService.ViewGoBackSafe("OfferAbandonConfirmView Continue");

                        // If the caller supplied no action, only the navigation takes place.
                        _continueAction?.Invoke();
                    }
                    else {
                        LogHelper.Instance.Log("ExecuteCallback was already executed.");
                    }
                }, "ExecuteCallback.Execute");
            }
        }

        /// <summary>
        /// The title is always hidden and the OK button always shows the "got it" text. In the cart
        /// case a single message is shown; otherwise a message and a sub-message are both shown.
        /// </summary>
        private static void PopulateModelText(OfferAbandonConfirmModel viewModel, OfferAbandonConfirmInfo parameters) {
            viewModel.OkButtonText = Resources.got_it_button;
            viewModel.OkButtonVisibility = Visibility.Visible;
            viewModel.TitleVisibility = Visibility.Collapsed;

            if (parameters.IsInCart) {
                viewModel.SubMessageTextVisibility = Visibility.Collapsed;
                viewModel.MessageVisibility = Visibility.Visible;
                viewModel.MessageText = Resources.continue_with_current_cart_message;
            }
            else {
                viewModel.SubMessageTextVisibility = Visibility.Visible;
                viewModel.MessageVisibility = Visibility.Visible;
                viewModel.MessageText = Resources.offer_skipped_message;
                viewModel.SubMessageText = Resources.offer_skipped_submessage;
            }
        }

        /// <summary>
        /// Sets the speech factory only when the speech service exists, is enabled and the model is
        /// not null. Each call of the factory builds a new control holding one looping intro part.
        /// </summary>
        [SuppressMessage("NDepend", "ND1102:DoNotCreateTooDeepBranching", Justification = "Necessary complexity refactor this in future")]
        private static void ConfigureTTS(OfferAbandonConfirmModel viewModel) {
            var ttsService = ServiceLocator.Instance.GetService<ITextToSpeechService>();
            if ((ttsService != null) && ttsService.TTSEnabled && viewModel != null) {
                viewModel.OnGetSpeechControl = () => {
                    var speechControl = new SpeechControl() {
                        Name = "tts_multi_disc_vend_view"
                    };

                    var speechPart = new SpeechPart() {
                        Name = "Intro",
                        Loop = true,
                        StartPause = 250,
                        EndPause = 10000
                    };
                    // Refresh clears the part and rebuilds its texts and key events from the
                    // model's current values each time. The sub-message is spoken only when it is
                    // visible, that is, when the item is not in the cart.
                    speechPart.Refresh = () => {
                        speechPart.Clear();

                        speechPart.Texts.Add(new TextPart() { Text = viewModel.MessageText });
                        if (viewModel.SubMessageTextVisibility == Visibility.Visible)
                            speechPart.Texts.Add(new TextPart() { Text = viewModel.SubMessageText });
                        speechPart.Texts.Add(new TextPart() { Text = "To continue press ENTER" });

                        // ENTER runs the same OK command as the on-screen button, so it also goes
                        // through the run-once check in ExecuteCallback.
                        speechPart.Events.Add(
                            new MapKeyPressToAction() {
                                KeyCode = "ENTER",
                                Action = () => viewModel?.OkButtonCommand.Execute(null)
                            }
                        );
                    };

                    speechControl.SpeechParts.Add(speechPart);

                    // Parts are numbered from 0 in list order; the single intro part gets sequence
                    // 0.
                    int sequenceIndex = 0;
                    speechControl.SpeechParts.ForEach(x => x.Sequence = sequenceIndex++);

                    return speechControl;
                };
            }
        }

        /// <summary>
        /// Removes the timer started in ConfigureView by its shared name. The stored continue
        /// action is left in place.
        /// </summary>
        public static void LeaveView() {
            OrchestrationService.RemoveTimer(_offerAbandonConfirmViewTimerName);
        }

    }

}
