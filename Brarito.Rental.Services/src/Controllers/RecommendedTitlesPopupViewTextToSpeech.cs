/*
 * Builds the spoken interface for the recommended titles popup as one speech control with a single
 * instructions part. Its texts and key mappings are rebuilt from the view model each time the
 * part's Refresh delegate runs. GetSpeechControl creates the control, adds that part and then
 * links each part back to the control. The view model is obtained through the supplied function at
 * refresh time, so the speech follows the current page, perks banner and items. Each key action
 * works on the view model fetched by the refresh that created it.
 */
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Rental.Model.Browse;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.UI.Models;
using System;
using System.Linq;

namespace Brarito.Rental.Services.Controllers
{
    ///<summary>RecommendedTitlesPopupView Text To Speech Controller</summary>
    public class RecommendedTitlesPopupViewTextToSpeech
    {
        private class TTSConstants
        {
            public const string Instructions = "Instructions";
        }

        /// <summary>
        /// A function is taken instead of a model so the popup's state is read afresh on every
        /// refresh rather than once here.
        /// </summary>
        public static ISpeechControl GetSpeechControl(Func<RecommendedTitlesPopupViewModel> getRecommendedTitlesPopupViewModelFunction)
        {
            ISpeechControl speechControl = new SpeechControl { Name = "tts_recommended_titles_popup_view" };
            AddSpeechPartInstructions(speechControl, getRecommendedTitlesPopupViewModelFunction);
            // The back-reference is set only after all parts are added, so a part added after this
            // line would be left without its control.
            speechControl.SpeechParts.ForEach(x => { x.SpeechControl = speechControl; });
            return speechControl;
        }

        private static void AddSpeechPartInstructions(ISpeechControl speechControl, Func<RecommendedTitlesPopupViewModel> getRecommendedTitlesPopupViewModelFunction)
        {
            // Sequence 1 is the only part in the control. The start and end pauses apply around
            // the whole spoken block, whatever the refresh puts in it.
            ISpeechPart speechPartInstructions = new SpeechPart
            {
                Name = TTSConstants.Instructions,
                Sequence = 1,
                KeySequenceDelay = 0,
                Loop = false,
                StartPause = 500,
                EndPause = 5000
            };

            speechPartInstructions.Refresh = () =>
            {
                // Clear runs before anything is added, so each refresh starts from an empty part
                // instead of appending to the texts and events of the previous page.
                speechPartInstructions.Clear();

                RecommendedTitlesPopupViewModel recommendedTitlesPopupViewModel = getRecommendedTitlesPopupViewModelFunction();
                // When the model or its browse model is missing, the part stays cleared with no
                // texts and no key mappings.
                if (recommendedTitlesPopupViewModel != null && recommendedTitlesPopupViewModel.BrowseProductControlModel != null)
                {
                    // Instructions
                    if (recommendedTitlesPopupViewModel.PerksInfoBorderVisibility == System.Windows.Visibility.Visible)
                    {
                        speechPartInstructions.Texts.Add(new TextPart { Text = recommendedTitlesPopupViewModel.PerksHeadingText });
                        speechPartInstructions.Texts.Add(new TextPart { Text = recommendedTitlesPopupViewModel.PerksMessageText });
                    }

                    // The header is spoken only on the first page, so paging forward does not
                    // repeat it.
                    if (recommendedTitlesPopupViewModel.BrowseProductControlModel.PageNumber == 1)
                    {
                        speechPartInstructions.Texts.Add(new TextPart { Text = recommendedTitlesPopupViewModel.HeaderText });
                    }

                    // For example, page 2 of 3 with 4 items gives "You are currently browsing page
                    // 2 of 3. There are 4 titles on this screen."
                    speechPartInstructions.Texts.Add(new TextPart { Text = $"You are currently browsing page {recommendedTitlesPopupViewModel.BrowseProductControlModel.PageNumber} of {recommendedTitlesPopupViewModel.BrowseProductControlModel.TotalPages}. There are {recommendedTitlesPopupViewModel.BrowseProductControlModel.ItemsOnCurrentPage} titles on this screen." });

                    // Previous titles.
                    speechPartInstructions.Events.Add(new MapKeyPressToAction
                    {
                        KeyCode = "MINUS",
                        Function = "TTSRepeatSpeechPart",
                        Action = () =>
                        {
                            // The page is checked when the key is pressed, not when the mapping is
                            // built. MINUS is always mapped, but on page 1 it changes nothing, and
                            // the prompt below is then not spoken.
                            if (recommendedTitlesPopupViewModel.BrowseProductControlModel.PageNumber > 1)
                            {
                                recommendedTitlesPopupViewModel.BrowseProductControlModel.SetPageNumber(recommendedTitlesPopupViewModel.BrowseProductControlModel.PageNumber - 1, PageChangeSource.Automatic);
                            }
                        }
                    });

                    if (recommendedTitlesPopupViewModel.BrowseProductControlModel.PageNumber > 1)
                    {
                        speechPartInstructions.Texts.Add(new TextPart { Text = $"To hear the previous titles, press the MINUS key." });
                    }

                    // Title items.
                    int firstVisibleItemIndex = (recommendedTitlesPopupViewModel.BrowseProductControlModel.PageNumber - 1) * recommendedTitlesPopupViewModel.BrowseProductControlModel.ItemsPerPage;
                    // Example: page 3, ItemsPerPage 6 and ItemsOnCurrentPage 4 give first 12 and
                    // last 15. With zero items on the page, last is first minus 1 and nothing
                    // matches.
                    int lastVisibleItemIndex = firstVisibleItemIndex + (recommendedTitlesPopupViewModel.BrowseProductControlModel.ItemsOnCurrentPage - 1);
                    // The indexed Where filters positions in the full item list. A null
                    // BrowseItems leaves the result null, which the next check treats the same as
                    // an empty page.
                    var visibleBrowseItemModels = recommendedTitlesPopupViewModel.BrowseProductControlModel.BrowseItems?.Where((item, index) => index >= firstVisibleItemIndex && index <= lastVisibleItemIndex)?.ToList();
                    if (visibleBrowseItemModels != null && visibleBrowseItemModels.Count > 0)
                    {
                        foreach (IBrowseItemModel eachVisibleBrowseItemModel in visibleBrowseItemModels)
                        {
                            // Items whose Data is not an ITitleProduct are skipped but still hold
                            // a position, so the spoken numbers can have gaps.
                            ITitleProduct titleProduct = eachVisibleBrowseItemModel?.Data as ITitleProduct;
                            if (titleProduct != null)
                            {
                                // The number comes from the item's position in the visible list
                                // plus one, so the first visible item answers to key "1". IndexOf
                                // returns the first match, so a repeated item would get the
                                // earlier number.
                                string indexText = ((visibleBrowseItemModels.IndexOf(eachVisibleBrowseItemModel)) + 1).ToString();

                                // Browse Item
                                speechPartInstructions.Texts.Add(new TextPart { Text = $"{titleProduct.ProductName}" });
                                speechPartInstructions.Events.Add(new MapKeyPressToAction
                                {
                                    KeyCode = indexText,
                                    Action = () =>
                                    {
                                        // The foreach variable is new on each pass, so each number
                                        // key selects its own item.
                                        recommendedTitlesPopupViewModel.BrowseProductControlModel.ProcessBrowseItemModelSelected(eachVisibleBrowseItemModel, null);
                                    }
                                });
                                speechPartInstructions.Texts.Add(new TextPart { Text = $"Press {indexText} for more information." });

                                // Cart Item
                                speechPartInstructions.Events.Add(new MapKeyPressToAction
                                {
                                    KeyCode = $"PLUS{indexText}",
                                    Action = () =>
                                    {
                                        // The key code joins PLUS with the number, for example
                                        // "PLUS2" for the second visible item.
                                        recommendedTitlesPopupViewModel.BrowseProductControlModel.ProcessAddBrowseItemModel(eachVisibleBrowseItemModel, null);
                                    }
                                });
                                speechPartInstructions.Texts.Add(new TextPart { Text = $"Press PLUS and {indexText} to add to cart." });
                            }
                        }
                    }

                    // Next titles.
                    speechPartInstructions.Events.Add(new MapKeyPressToAction
                    {
                        KeyCode = "PLUS",
                        Function = "TTSRepeatSpeechPart",
                        Action = () =>
                        {
                            // As with MINUS, the upper bound is checked at key-press time. PLUS on
                            // the last page leaves the page unchanged, and no prompt for it is
                            // spoken.
                            if (recommendedTitlesPopupViewModel.BrowseProductControlModel.PageNumber < recommendedTitlesPopupViewModel.BrowseProductControlModel.TotalPages)
                            {
                                recommendedTitlesPopupViewModel.BrowseProductControlModel.SetPageNumber(recommendedTitlesPopupViewModel.BrowseProductControlModel.PageNumber + 1, PageChangeSource.Automatic);
                            }
                        }
                    });

                    if (recommendedTitlesPopupViewModel.BrowseProductControlModel.PageNumber < recommendedTitlesPopupViewModel.BrowseProductControlModel.TotalPages)
                    {
                        speechPartInstructions.Texts.Add(new TextPart{Text = $"To hear the next titles, press the PLUS key."});
                    }

                    // Cancel.
                    speechPartInstructions.Events.Add(new MapKeyPressToAction
                    {
                        KeyCode = "CANCEL",
                        Function = "TTSSkipToSpeechPart",
                        Action = () =>
                        {
                            // Cancel is mapped and announced on every page whenever the model is
                            // present.
                            recommendedTitlesPopupViewModel.ProcessOnCancelButtonClicked();
                        }
                    });
                    speechPartInstructions.Texts.Add(new TextPart { Text = "To CANCEL, press CANCEL." });
                }
            };

            // The part is added once. Its content exists only after Refresh has been invoked.
            speechControl.SpeechParts.Add(speechPartInstructions);
        }
    }
}
