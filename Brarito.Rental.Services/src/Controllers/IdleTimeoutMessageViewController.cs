/*
 * Shows a prompt asking whether the user needs more time once the session has gone idle.
 * ConfigureView supplies a default parameter when the caller passed none, suspends the session's
 * idle timer, and fills a view model with localized texts and the No/Yes actions. It then starts a
 * separate countdown that runs the No action when it expires. GetSpeechControl builds a spoken
 * version of the prompt in which the Cancel and Enter keys run the same actions as the buttons.
 * CleanupView removes the countdown, detaches the model and resumes the timer named in the stored
 * parameter, so it relies on ConfigureView having run first.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Views;
using Resources = Brarito.Rental.UI.Properties.Resources;

namespace Brarito.Rental.Services.Controllers
{
      public class IdleTimeoutMessageViewController : BaseViewController
      {
            /// <summary>
            /// This name is shared by the countdown that ConfigureTimeoutMessageViewIdleTimer
            /// creates, by the default actions that stop it, and by CleanupView, which removes it.
            /// </summary>
            public const string ViewIdleTimerName = "idle_timeout_view_timer";

            public static void ConfigureView(IViewFrameInstance viewFrameInstance)
            {
                  var viewParameter = viewFrameInstance.Parameter as IdleTimeoutMessageViewParameter;

                  // When the caller passes no parameter, the defaults suspend the timer named
                  // "idle_timer". No ends the session through the expiry callback, and Yes returns
                  // to the previous view. Both actions first stop this view's countdown so that it
                  // cannot fire after a choice has been made.
                  if (viewParameter == null)
                  {
                        viewParameter = new IdleTimeoutMessageViewParameter
                        {
                              IdleTimerName = "idle_timer",
                              NoAction = () =>
                              {
                                    OrchestrationService.StopIdleTimer(ViewIdleTimerName);
                                    OrchestrationService.InvokeIdleTimerExpireSessionCallback();
                              },
                              YesAction = () =>
                              {
                                    OrchestrationService.StopIdleTimer(ViewIdleTimerName);

                                    ServiceLocator.Instance.GetService<IViewService>();
                                    OrchestrationService.ViewGoBackSafe("need_more_time:second_button", false);
                              }
                        };

                        // Keep the parameter.
                        viewFrameInstance.Parameter = viewParameter;
                  }

                  // Pausing the session timer stops it from expiring while this prompt runs its
                  // own countdown. CleanupView resumes it under the same name.
                  OrchestrationService.SuspendIdleTimer(viewParameter.IdleTimerName);

                  var viewFrameworkElement = GetViewUserControl();

                  // If no user control is found, no model is bound and no countdown starts, but
                  // the session timer stays suspended.
                  if (viewFrameworkElement != null)
                  {
                        var viewModel = new IdleTimeoutMessageViewModel();

                        // The culture is set before Resources is read so that the texts come from
                        // the current language.
                        OrchestrationService.SetCurrentUICulture();

                        viewModel.ButtonNoText = Resources.quit_button_english.ToUpper();
                        viewModel.ButtonYesText = Resources.im_here_button.ToUpper();
                        viewModel.MessageText = Resources.more_time_prompt_message;
                        viewModel.OnButtonNoClicked = viewParameter.NoAction;
                        viewModel.OnButtonYesClicked = viewParameter.YesAction;
                        // The speech control is built only on request and reads from this same
                        // model, so the spoken text matches the button labels.
                        viewModel.OnGetSpeechControl = () => GetSpeechControl(viewModel);

                        var textToSpeechService = ServiceLocator.Instance.GetService<ITextToSpeechService>();
                        // The value 15000 is used when no text-to-speech service is registered.
                        // Otherwise the service's "medium" value is used, with 15000 passed to it
                        // as the fallback.
                        var timeout = 15000;
                        timeout = textToSpeechService?.GetTimeout("medium", timeout) ?? timeout;
                        ConfigureTimeoutMessageViewIdleTimer(timeout, viewParameter.NoAction);

                        viewFrameworkElement.DataContext = viewModel;

                        // Asks WPF to re-evaluate the CanExecute state of commands so that buttons
                        // bound to the new model update at once.
                        CommandManager.InvalidateRequerySuggested();
                  }
            }

            /// <summary>
            /// On expiry the countdown stops itself, logs, and then runs timeoutAction, which is
            /// the same No path as the button. If IdleTimerService resolves to null, no countdown
            /// is created.
            /// </summary>
            private static void ConfigureTimeoutMessageViewIdleTimer(int timeout, Action timeoutAction)
            {
                  var idleTimer = IdleTimerService?.CreateIdleTimer(ViewIdleTimerName);

                  idleTimer?.Initialize(timeout, () =>
                  {
                        OrchestrationService.StopIdleTimer(ViewIdleTimerName);
                        LogHelper.Instance.Log("Idle timeout message view: idle timer expired");
                        timeoutAction();
                  });

                  idleTimer?.Start();
            }

            private static ISpeechControl GetSpeechControl(IdleTimeoutMessageViewModel idleTimeoutMessageViewModel)
            {
                  ISpeechControl speechControl = new SpeechControl();
                  speechControl.Name = "tts_idle_timeout_message_view";

                  ISpeechPart speechPart = new SpeechPart {Sequence = 0, Name = "Main", StartPause = 250, EndPause = 5000, Loop = true};

                  speechPart.Refresh = () =>
                  {
                        // Refresh clears the part before adding to it, so repeated refreshes
                        // rebuild the texts and key events instead of appending duplicates.
                        speechPart.Clear();

                        speechPart.Texts.Add(new TextPart {Text = idleTimeoutMessageViewModel.MessageText});
                        speechPart.Texts.Add(new TextPart {Text = $"Press cancel for {idleTimeoutMessageViewModel.ButtonNoText}"});
                        speechPart.Texts.Add(new TextPart {Text = $"Press enter for {idleTimeoutMessageViewModel.ButtonYesText}"});

                        speechPart.Events.Add(new MapKeyPress {KeyCode = "TAB", Function = "TTSNextAudioSnippet"});

                        // The key handlers read the model's callbacks when the key is pressed, not
                        // when Refresh runs, so they follow whatever actions the model holds at
                        // that moment.
                        speechPart.Events.Add(new MapKeyPressToAction
                        {
                              KeyCode = "CANCEL",
                              Action = () =>
                              {
                                    idleTimeoutMessageViewModel.OnButtonNoClicked();
                              }
                        });

                        speechPart.Events.Add(new MapKeyPressToAction
                        {
                              KeyCode = "ENTER",
                              Action = () =>
                              {
                                    idleTimeoutMessageViewModel.OnButtonYesClicked();
                              }
                        });
                  };

                  speechControl.SpeechParts.Add(speechPart);

                  return speechControl;
            }

            public static void CleanupView(IViewFrameInstance viewFrameInstance)
            {
                  // The countdown is removed first so that it cannot fire into a view that is
                  // being torn down.
                  OrchestrationService.RemoveIdleTimer(ViewIdleTimerName);

                  var viewParameter = viewFrameInstance.Parameter as IdleTimeoutMessageViewParameter;
                  var viewModel = viewParameter?.ViewModel;

                  if (viewModel != null)
                        viewModel.OnButtonNoClicked = null;

                  var userControl = GetViewUserControl() as IdleTimeoutMessageViewUserControl;

                  // Clearing DataContext unbinds the view from the model and its callbacks.
                  if (userControl != null)
                        userControl.DataContext = null;

                  OrchestrationService.ResumeIdleTimer(viewParameter?.IdleTimerName);
            }

            /// <summary>
            /// The service is resolved again on each access rather than cached.
            /// </summary>
            private static IIdleTimerService IdleTimerService => ServiceLocator.Instance.GetService<IIdleTimerService>();
      }
}
