/*
 * Builds the spoken instructions and numeric key bindings for the format selection popup.
 * GetSpeechControl creates the control and adds one speech part. That part's Refresh delegate
 * fetches the view model through the supplied function each time it runs, so the spoken text and
 * key mappings follow the model as it is at refresh rather than at construction.
 */
using System;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Rental.UI.Models;
namespace Brarito.Rental.Services.Controllers
{
    public class PurchaseFormatSelectionPopupViewTextToSpeech
    {
        public static ISpeechControl GetSpeechControl(Func<FormatSelectionPopupViewModel> getFormatSelectionPopupViewModelFunction)
        {
            var result = new SpeechControl();

            result.Name = "tts_format_selection_popup_view";

            AddSpeechPartInstructions(result, getFormatSelectionPopupViewModelFunction);
            // Runs after the parts are added so that each part gets its back-reference to the
            // owning control.
            result.SpeechParts.ForEach(x => x.SpeechControl = result);

            return result;
        }

        private static void AddSpeechPartInstructions(ISpeechControl speechControl, Func<FormatSelectionPopupViewModel> getFormatSelectionPopupViewModelFunction)
        {
            var speechPart = new SpeechPart
            {
                Name = TTSConstants.Instructions,
                Sequence = 1,
                KeySequenceDelay = 0,
                Loop = false,
                StartPause = 500,
                EndPause = 5000
            };

            speechPart.Refresh = () =>
            {
                // Each refresh Adds to Texts and Events, so the part is cleared first; with a null
                // view model it stays cleared.
                speechPart.Clear();

                var formatSelectionPopupViewModel = getFormatSelectionPopupViewModelFunction.Invoke();
                if (formatSelectionPopupViewModel != null)
                {
                    speechPart.Texts.Add(new TextPart { Text = formatSelectionPopupViewModel.HeaderText });
                    speechPart.Texts.Add(new TextPart { Text = formatSelectionPopupViewModel.DescriptionText });

                    // Keys are numbered from 1 in ButtonData order. With two buttons whose Text is
                    // DVD and Blu-ray, key 1 selects the first format and the speech says "For
                    // DVD, press 1.", then "For Blu-ray, press 2.".
                    var buttonNumber = 1;
                    foreach (var button in formatSelectionPopupViewModel.ButtonData)
                    {
                        speechPart.Events.Add(new MapKeyPressToAction { KeyCode = buttonNumber.ToString(), Action = () => formatSelectionPopupViewModel.ProcessFormatButtonClicked(button.Format) });
                        speechPart.Texts.Add(new TextPart { Text = $"For {button.Text}, press {buttonNumber}." });
                        buttonNumber++;
                    }

                    speechPart.Events.Add(new MapKeyPressToAction { KeyCode = "CANCEL", Action = () => formatSelectionPopupViewModel.ProcessCancelButtonClicked() });
                    speechPart.Texts.Add(new TextPart { Text = "To cancel, press cancel." });
                }
            };

            speechControl.SpeechParts.Add(speechPart);
        }

        private class TTSConstants
        {
            public const string Instructions = "Instructions";
        }
    }
}
