/*
 * Builds the spoken version of the member perks popup as one looping speech part. Each Refresh
 * re-reads the view model through the supplied function and speaks the title, each bullet point,
 * the next-level text and a cancel hint. It also maps the CANCEL key to the view model's cancel
 * command.
 */
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Rental.UI.Models;
using System;

namespace Brarito.Rental.Services.Controllers
{
    public class MemberPerksPopupTTSController
    {
        /// <summary>
        /// Calls to return the datacontext text to speech control.
        /// </summary>
        /// <param name="getviewModelFunction">function returning the view model</param>
        /// <returns></returns>
        public static ISpeechControl GetSpeechControl(Func<MemberPerksPopupViewModel> getviewModelFunction)
        {
            ISpeechControl speechControl = new SpeechControl();
            speechControl.Name = "tts_member_perks_popup_view";

            AddSpeechPart(speechControl, getviewModelFunction);

            // Each part gets a back-reference to the control that owns it.
            speechControl.SpeechParts.ForEach(x => x.SpeechControl = speechControl);

            return speechControl;
        }

        /// <summary>
        /// Method to add speech parts for the text to speech playback
        /// </summary>
        /// <param name="speechControl">speech control instance</param>
        /// <param name="getViewModelFunction">view model reference</param>
        private static void AddSpeechPart(ISpeechControl speechControl, Func<MemberPerksPopupViewModel> getViewModelFunction)
        {
            ISpeechPart part = new SpeechPart
            {
                Name = "Info",
                Sequence = 1,
                KeySequenceDelay = 0,
                Loop = true,
                StartPause = 500,
                EndPause = 5000
            };

            // Clearing first and calling the function on every refresh means the part always
            // reflects the current view model, with no duplicated texts or key events.
            part.Refresh = () =>
            {
                part.Clear();
                var viewModel = getViewModelFunction.Invoke();
                {
                    // A null view model leaves the part empty after Clear: nothing is spoken and
                    // no key is mapped.
                    if (viewModel != null)
                    {
                        // Because of ?., a null CancelButtonCommand makes the cancel key do
                        // nothing.
                        part.Events.Add(new MapKeyPressToAction
                        {
                            KeyCode = "CANCEL",
                            Action = () => { viewModel.CancelButtonCommand?.Execute(null); }
                        });

                        part.Texts.Add(new TextPart { Text = viewModel.Title });

                        // Bullets are spoken in collection order, between the title and the
                        // next-level text.
                        foreach (string bulet in viewModel.BulletPoints)
                        {
                            part.Texts.Add(new TextPart { Text = bulet });
                        }
                        part.Texts.Add(new TextPart { Text = viewModel.NextLevelRentals });

                        part.Texts.Add(new TextPart { Text = "To go back, press cancel." });
                    }
                }
            };

            speechControl.SpeechParts.Add(part);
        }
    }
}
