/*
 * Builds the spoken version of the perks offer details. GetSpeechControl creates one non-looping
 * Instructions part. Each time that part refreshes, it reads the current view model and speaks the
 * offer value, the optional progress, the name, the description, the optional date range and the
 * legal text. The CANCEL key goes to the model's cancel handling.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.Environment;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Rental.UI.Models;
using ComponentModel = Brarito.KioskEngine.ComponentModel;


namespace Brarito.Rental.Services.Controllers {

    public class PerksOfferDetailsViewTextToSpeech {

        /// <summary>
        /// Holds the part name used for the single speech part.
        /// </summary>
        private class TTSConstants {
            public const string Instructions = "Instructions";
        }

        public static ComponentModel.TextToSpeech.ISpeechControl GetSpeechControl(Func<PerksOfferDetailsViewModel> getPerksOfferDetailsViewModelFunction) {
            ComponentModel.TextToSpeech.ISpeechControl result = new SpeechControl();

            result.Name = "tts_perks_offer_details_view";

            //Start of the screen - Instuctions:
            AddSpeechPartInstructions(result, getPerksOfferDetailsViewModelFunction);

            // Links each part back to its control. This must run after the parts have been added.
            result.SpeechParts.ForEach(x => { x.SpeechControl = result; });

            return result;
        }

        [SuppressMessage("NDepend", "ND1102:DoNotCreateTooDeepBranching", Justification = "Necessary complexity refactor this in future")]
        private static void AddSpeechPartInstructions(ComponentModel.TextToSpeech.ISpeechControl speechControl, Func<PerksOfferDetailsViewModel> getPerksOfferDetailsViewModelFunction) {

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

                var perksOfferDetailsViewModel = getPerksOfferDetailsViewModelFunction();
                // With no model found, the part stays empty and no keys are mapped.
                if (perksOfferDetailsViewModel != null) {
                    // CANCEL calls ProcessOnCancelButtonClicked on the model rather than
                    // navigating directly.
                    speechPart.Events.Add(
                        new MapKeyPressToAction() {
                            KeyCode = "CANCEL",
                            Action = () => perksOfferDetailsViewModel.ProcessOnCancelButtonClicked()
                        }
                    );

                    // Value and units are joined with a space, so "5" and "points" are spoken as
                    // "5 points".
                    speechPart.Texts.Add(new TextPart() { Text = string.Format("{0} {1}", perksOfferDetailsViewModel.OfferValueText, perksOfferDetailsViewModel.OfferUnitsText) });
                    // Progress and date range are optional and skipped when empty, matching the
                    // controller, which sets them only when their data is valid.
                    if (!string.IsNullOrEmpty(perksOfferDetailsViewModel.ProgressText))
                    {
                        speechPart.Texts.Add(new TextPart() { Text = perksOfferDetailsViewModel.ProgressText });
                    }
                    speechPart.Texts.Add(new TextPart() { Text = perksOfferDetailsViewModel.NameText });
                    speechPart.Texts.Add(new TextPart() { Text = perksOfferDetailsViewModel.DescriptionText });
                    if (!string.IsNullOrEmpty(perksOfferDetailsViewModel.DateRangeText))
                    {
                        speechPart.Texts.Add(new TextPart() { Text = perksOfferDetailsViewModel.DateRangeText });
                    }
                    // Legal text is always added, even when the item supplied none.
                    speechPart.Texts.Add(new TextPart() { Text = perksOfferDetailsViewModel.LegalInformationText });
                    speechPart.Texts.Add(new TextPart() { Text = "To cancel, press cancel."});

                }
            };

            speechControl.SpeechParts.Add(speechPart);
        }

    }

}
