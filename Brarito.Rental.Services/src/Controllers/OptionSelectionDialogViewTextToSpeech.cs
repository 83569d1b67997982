/*
 * Builds the spoken version of the option dialog. GetSpeechControl creates a control with one
 * non-looping Instructions part. Each time that part refreshes, it reads the current view model
 * through the supplied function. It then speaks the header, the description, one line per option
 * with its number and a cancel hint. The CANCEL key and the digit keys are mapped to the dialog's
 * commands.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.Environment;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Rental.UI.Models;
using ComponentModel = Brarito.KioskEngine.ComponentModel;


namespace Brarito.Rental.Services.Controllers {

    public class OptionSelectionDialogViewTextToSpeech {

        /// <summary>
        /// Holds the part name used for the single speech part.
        /// </summary>
        private class TTSConstants {
            public const string Instructions = "Instructions";
        }

        public static ComponentModel.TextToSpeech.ISpeechControl GetSpeechControl(Func<OptionSelectionDialogViewModel> getViewModelFunction) {
            ComponentModel.TextToSpeech.ISpeechControl result = new SpeechControl();

            result.Name = "tts_option_selection_dialog_view";

            //Start of the screen - Instuctions:
            AddSpeechPartInstructions(result, getViewModelFunction);

            // Links each part back to its control. This must run after the parts have been added.
            result.SpeechParts.ForEach(x => { x.SpeechControl = result; });

            return result;
        }

        [SuppressMessage("NDepend", "ND1102:DoNotCreateTooDeepBranching", Justification = "Necessary complexity refactor this in future")]
        private static void AddSpeechPartInstructions(ComponentModel.TextToSpeech.ISpeechControl speechControl, Func<OptionSelectionDialogViewModel> getViewModelFunction) {

            ComponentModel.TextToSpeech.ISpeechPart speechPart = new SpeechPart() {
                Name = TTSConstants.Instructions,
                Sequence = 1, //The second sequence is the first part of the view
                KeySequenceDelay = 0, // Look at ISpeechControl.KeySequenceDelay
                Loop = false,
                StartPause = 500,
                EndPause = 5000
            };
            speechPart.Refresh = () => {
                // Clearing first keeps repeated refreshes from piling up duplicate texts and key
                // events.
                speechPart.Clear();

                var viewModel = getViewModelFunction();
                // With no model found, the part stays empty and no keys are mapped.
                if (viewModel != null)
                {
                    speechPart.Events.Add(
                        new MapKeyPressToAction() {
                            KeyCode = "CANCEL",
                            Action = () => viewModel.CancelCommand.Execute(null)
                        }
                    );

                    speechPart.Texts.Add(new TextPart() { Text = viewModel.HeaderText });
                    speechPart.Texts.Add(new TextPart() { Text = viewModel.DescriptionText });

                    // Options are numbered from 1 in list order. With two buttons A and B, key "1"
                    // runs A's command with A's Tag, and the spoken lines are "For A, press 1."
                    // and "For B, press 2.". TtsText is spoken instead of Text when it is not
                    // empty.
                    var buttonIndex = 1;
                    // A null button list leaves only the header, the description and the cancel
                    // hint.
                    if (viewModel.ButtonData != null)
                    foreach(var button in viewModel.ButtonData)
                    {
                        // The key code is computed now from the current index, while the action
                        // captures only this iteration's button.
                        speechPart.Events.Add(
                            new MapKeyPressToAction()
                            {
                                KeyCode = buttonIndex.ToString(),
                                Action = () => button.Command.Execute(button.Tag)
                            }
                        );

                        speechPart.Texts.Add(new TextPart() { Text = "For " + (string.IsNullOrEmpty(button.TtsText) ? button.Text : button.TtsText) + ", press " + buttonIndex.ToString() + "." });

                        buttonIndex++;
                    }

                    speechPart.Texts.Add(new TextPart() { Text = "To cancel, press cancel." });

                }
            };

            speechControl.SpeechParts.Add(speechPart);
        }

    }

}
