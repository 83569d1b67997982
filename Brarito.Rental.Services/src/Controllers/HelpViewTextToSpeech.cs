/*
 * Builds the spoken help for the help-document view as one speech control with two looping parts:
 * an instructions part (Sequence 0) and a page-content part (Sequence 1). The view model is
 * fetched once, and each part's Refresh rebuilds its texts and key events from that instance's
 * current document and page. AddKeyPressActions gives both parts the same keys: cancel or 0 to go
 * back, number keys to switch document, minus and plus to change page. It also sets TAB to jump to
 * the other part. The values "0" and "1" passed to TTSSkipToSpeechPart line up with the parts'
 * Sequence numbers, since both parts share one Name.
 */
#region Using Directives
using System;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Rental.UI.Models;
#endregion

namespace Brarito.Rental.Services.Controllers
{
    public class HelpViewTextToSpeech
    {
        public static ISpeechControl GetSpeechControl(Func<HelpViewModel> getHelpViewModelFunction)
        {
            ISpeechControl speechControl = new SpeechControl();
            speechControl.Name = "tts_help_document_view";

            AddSpeechPartInstructions(speechControl, getHelpViewModelFunction);

            // Each part gets a back-reference to its owner; this runs after both parts are added,
            // so neither is missed.
            speechControl.SpeechParts.ForEach(x => x.SpeechControl = speechControl);

            return speechControl; 
        }

        private static void AddSpeechPartInstructions(ISpeechControl speechControl, Func<HelpViewModel> getHelpViewModelFunction)
        {
            // The function is called only here; the Refresh closures keep this instance, so a
            // later replacement of the view model is not seen.
            HelpViewModel viewModel = getHelpViewModelFunction.Invoke();
            if (viewModel == null)
            {
                // With no view model the control is returned with no speech parts at all.
                return;
            }

            ISpeechPart speechPart = new SpeechPart
            {
                Name = TTSConstants.Instructions,
                Sequence = 0,
                KeySequenceDelay = 0,
                Loop = true,
                StartPause = 250,
                EndPause = 5000
            };
            // Clearing first keeps repeated refreshes from piling up texts and key events.
            speechPart.Refresh = () => 
            {
                speechPart.Clear();

                speechPart.Texts.Add(new TextPart { Text = $"The title of this help document is {viewModel.HelpDocumentInfoList[viewModel.CurrentHelpDocument].AbeTitle}"});
                speechPart.Texts.Add(new TextPart { Text = "Press the tab key for document content." });

                // "1" makes TAB jump from these instructions to the page-content part.
                AddKeyPressActions(viewModel, speechPart, "1");

                speechPart.Texts.Add(new TextPart { Text = "Press the minus key to go to the previous page."});
                speechPart.Texts.Add(new TextPart { Text = "Press the plus key to go to the next page."});
                speechPart.Texts.Add(new TextPart { Text = "Press the cancel key to go back to the previous screen." });
            };
            speechControl.SpeechParts.Add(speechPart);

            // Shares its Name with the instructions part, so only its Sequence tells the two
            // apart.
            ISpeechPart contentSpeechPart = new SpeechPart
            {
                Name = TTSConstants.Instructions,
                Sequence = 1,
                KeySequenceDelay = 0,
                Loop = true,
                StartPause = 250,
                EndPause = 5000
            };
            contentSpeechPart.Refresh = () =>
            {
                contentSpeechPart.Clear();

                string documentName = viewModel.HelpDocumentInfoList[viewModel.CurrentHelpDocument].AbeTitle;
                // For example, "Page 2 of 5 in document {title} is as follows:", with the page
                // text spoken right after it.
                string pageText = string.Format("Page {0} of {1} in document {2} is as follows:",
                                                viewModel.CurrentHelpDocumentPage, viewModel.HelpDocumentPageCount, documentName);
                contentSpeechPart.Texts.Add(new TextPart { Text = pageText });
                contentSpeechPart.Texts.Add(new TextPart { Text = viewModel.CurrentPageText });

                // "0" makes TAB jump back to the instructions part.
                AddKeyPressActions(viewModel, contentSpeechPart, "0");

                contentSpeechPart.Texts.Add(new TextPart { Text = "Press the minus key to go to the previous page." });
                contentSpeechPart.Texts.Add(new TextPart { Text = "Press the plus key to go to the next page." });
                contentSpeechPart.Texts.Add(new TextPart { Text = "Press the tab key for document options." });
                contentSpeechPart.Texts.Add(new TextPart { Text = "Press the cancel key to go back to the previous screen." });
            };
            speechControl.SpeechParts.Add(contentSpeechPart);
        }

        /// <summary>
        /// Adds texts as well as key events, so callers place it between their opening texts and
        /// closing hints to keep the spoken order.
        /// </summary>
        private static void AddKeyPressActions(HelpViewModel viewModel, ISpeechPart speechPart, string tabKeySpeechPart)
        {
            speechPart.Events.Add(new MapKeyPressToAction
            {
                KeyCode = "CANCEL",
                Action = () => viewModel.ProcessGoBack()
            });

            // The 0 key acts as a second go-back key, which is why document choices are numbered
            // from 1.
            speechPart.Events.Add(new MapKeyPressToAction
            {
                KeyCode = "0",
                Action = () => viewModel.ProcessGoBack()
            });

            speechPart.Events.Add(new MapKeyPress
            {
                KeyCode = "TAB",
                Function = "TTSSkipToSpeechPart",
                Value = tabKeySpeechPart
            });

            // i counts every button, including the one for the current document, so each document
            // keeps its list position as its key. With three buttons and the second showing, keys
            // 1 and 3 are offered and 2 is skipped.
            int i = 1;
            foreach (HelpButtonData button in viewModel.ButtonList)
            {
                if (button.DocumentToShow != viewModel.CurrentHelpDocument)
                {
                    // After switching document, speech jumps to the page-content part.
                    speechPart.Events.Add(new MapKeyPressToAction
                    {
                        KeyCode = i.ToString(),
                        Function = "TTSSkipToSpeechPart",
                        Value = "1",
                        Action = () => viewModel.ProcessHelpDocumentButtonPress(button.DocumentToShow)
                    });
                    speechPart.Texts.Add(new TextPart
                    {
                        Text = $"Press {i} to change the document " +
                        $"to {viewModel.HelpDocumentInfoList[button.DocumentToShow].AbeTitle}."
                    });
                }
                i++;
            }

            speechPart.Events.Add(new MapKeyPressToAction
            {
                KeyCode = "MINUS",
                Function = "TTSSkipToSpeechPart",
                Value = "1",
                Action = () =>
                {
                    // Pages are numbered from 1. On page 1 minus changes nothing but still jumps
                    // to the content part.
                    if (viewModel.CurrentHelpDocumentPage > 1)
                    {
                        viewModel.CurrentHelpDocumentPage--;
                    }
                }
            });

            speechPart.Events.Add(new MapKeyPressToAction
            {
                KeyCode = "PLUS",
                Function = "TTSSkipToSpeechPart",
                Value = "1",
                Action = () =>
                {
                    // Plus stops at HelpDocumentPageCount, so the last page is the upper bound.
                    if (viewModel.CurrentHelpDocumentPage < viewModel.HelpDocumentPageCount)
                    {
                        viewModel.CurrentHelpDocumentPage++;
                    }
                }
            });
        }

        /// <summary>
        /// Its one constant is the Name of both speech parts.
        /// </summary>
        private class TTSConstants
        {
            public const string Instructions = "Instructions";
        }
    }
}
