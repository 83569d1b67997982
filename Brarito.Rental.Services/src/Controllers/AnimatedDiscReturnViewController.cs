/*
 * Shows an animated view with a title, a message and three tutorial steps, and wires its timeout,
 * its button and its spoken guidance. ShowAnimatedDiscReturnView keeps the two callbacks in static
 * fields and also passes them in the view parameter. ConfigureAnimatedDiscReturnView later reads
 * those fields to build the view model, the button handler and the key mappings. Because state is
 * shared this way, the show call must come before configuration, and a later show call replaces
 * the callbacks that the button and the keys invoke afterwards.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using Brarito.Rental.UI.Views;
using Brarito.Rental.UI.WPF;
using System;

namespace Brarito.Rental.Services.Controllers
{
    public class AnimatedDiscReturnViewController : BaseViewController
    {
        /// <summary>
        /// These are static, so they hold one pair of callbacks for the whole process, and they are
        /// null until ShowAnimatedDiscReturnView runs.
        /// </summary>
        private static Action _timeoutAction;
        private static Action _continueAction;

        public static void ShowAnimatedDiscReturnView(Action timeoutAction, Action continueAction)
        {
            _continueAction = continueAction;
            _timeoutAction = timeoutAction;
            OrchestrationService.ViewShow("animated_disc_return", new AnimatedDiscReturnViewParameter
            {
                TimeoutAction = timeoutAction,
                GotItButtonAction = continueAction,
                ViewAnalyticsName = "animated_disc_return"
            });
        }

        public static void ConfigureAnimatedDiscReturnView()
        {
            // If the current control is any other type, nothing is configured and only a log line
            // is written; the idle timer is stopped only on the success path.
            if (GetViewUserControl() is AnimatedDiscReturnViewUserControl userControl)
            {
                OrchestrationService.StopIdleTimer("idle_timer");
                OrchestrationService.SetCurrentUICulture();

                var viewModel = new AnimatedDiscReturnViewModel
                {
                    Title = Resources.disc_return_error_title,
                    Message = Resources.disc_return_error_message,
                    TutorialPart1 = Resources.disc_return_tutorial_part1,
                    TutorialPart2 = Resources.disc_return_tutorial_part2,
                    TutorialPart3 = Resources.disc_return_tutorial_part3,
                    GotItButtonText = Resources.got_it_button,

                    // You may say to yourself, why are we not using TimeoutView for this?
                    // Well decide not to use it for better animation of this view,
                    // and thusly, this view will also respect a preset timeout for its own
                    OnTimeout = _timeoutAction,
                    OnGotItButtonClicked = () =>
                    {
                        // The press is recorded before the callback runs. The field is read at
                        // click time, and the null-conditional call makes a missing callback a
                        // no-op.
                        AnalyticsService?.AddButtonPressEvent("AnimatedDiscReturnGotIt");
                        _continueAction?.Invoke();
                    }
                };

                // Setup TTS
                viewModel.OnGetSpeechControl = () =>
                {
                    // Each call of this delegate builds a new control whose parts are bound to
                    // this view model.
                    ISpeechControl result = new SpeechControl { Name = "tts_animated_disc_return_view" };

                    AddSpeechPartTitle(result, viewModel);
                    AddSpeechPartMessage(result, viewModel);

                    // Sets each part's back-reference to its owner, so it must run after both
                    // parts are added.
                    result.SpeechParts.ForEach(x => x.SpeechControl = result);

                    return result;
                };

                userControl.DataContext = viewModel;
                userControl.Timeout = GetDefaultTimeout();
            }
            else
                LogHelper.Instance.Log("Could not load AnimatedDiscReturnViewUserControl");
        }

        private static void AddBaseEvents(ISpeechPart speechPart)
        {
            // CANCEL and MINUS both run the same continue callback as the Got It button, and the
            // field is read each time a part refreshes.
            speechPart.Events.Add(new MapKeyPressToAction { KeyCode = "CANCEL", Action = _continueAction });
            speechPart.Events.Add(new MapKeyPressToAction { KeyCode = "MINUS", Action = _continueAction });
        }

        private static void AddSpeechPartTitle(ISpeechControl result, AnimatedDiscReturnViewModel viewModel)
        {
            ISpeechPart speechPart = new SpeechPart
            {
                Sequence = 0,
                Name = "Title",
                Loop = false,
                StartPause = 500,
                EndPause = 1000,
            };
            // Refresh clears the part first, so repeated refreshes rebuild one set of key mappings
            // and texts instead of stacking duplicates.
            speechPart.Refresh = () =>
            {
                speechPart.Clear();
                AddBaseEvents(speechPart);

                var _ = GetViewUserControl();
                speechPart.Texts.Add(new TextPart { Text = viewModel?.Title });
            };
            result.SpeechParts.Add(speechPart);
        }

        private static void AddSpeechPartMessage(ISpeechControl result, AnimatedDiscReturnViewModel viewModel)
        {
            // This is the only looping part. After the title at Sequence 0, the message, the three
            // tutorial steps and the CANCEL hint are what repeat.
            ISpeechPart speechPart = new SpeechPart
            {
                Sequence = 1,
                Name = "Message",
                Loop = true,
                StartPause = 0,
                EndPause = 5000,
            };
            speechPart.Refresh = () =>
            {
                speechPart.Clear();
                AddBaseEvents(speechPart);

                var _ = GetViewUserControl();
                speechPart.Texts.Add(new TextPart { Text = viewModel?.Message });
                speechPart.Texts.Add(new TextPart { Text = viewModel?.TutorialPart1 });
                speechPart.Texts.Add(new TextPart { Text = viewModel?.TutorialPart2 });
                speechPart.Texts.Add(new TextPart { Text = viewModel?.TutorialPart3 });
                speechPart.Texts.Add(new TextPart { Text = "If you wish to go back, press the CANCEL key." });
            };
            result.SpeechParts.Add(speechPart);
        }

        private static int GetDefaultTimeout()
        {
            // Reads the timeout configured under the "long" key, and passes 40000 as the second
            // argument of the lookup.
            return OrchestrationService.TTSGetTimeout("long", 40000);
        }
    }
}
