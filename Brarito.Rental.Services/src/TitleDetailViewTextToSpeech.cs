/*
 * Builds the spoken description and keypad handling for a title detail screen on an accessibility
 * speech control. It has two speech parts: an intro read once, and a looping list of button
 * prompts. Each part rebuilds its texts and key mappings in a Refresh callback that calls the
 * model getter and finds the selected browse item again, so the speech follows the current
 * selection. Both parts share paging and cancel keys that depend on the model's page position.
 * Each part also adds its own keys for moving between parts and acting on the title.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Rental.Model.Browse;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Services.KioskProduct;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;


namespace Brarito.Rental.Services
{
    public class TitleDetailViewTextToSpeech
    {
        private static class TTSConstants
        {
            /// <summary>
            /// Part names that key mappings pass as the Value of TTSSkipToSpeechPart to jump back
            /// to a part.
            /// </summary>
            internal static string Intro = "Intro";
            internal static string Buttons = "Buttons";
        }

        /// <summary>
        /// Takes a getter rather than a model so that each Refresh reads whatever model is current
        /// when it runs.
        /// </summary>
        public static ISpeechControl GetSpeechControl(Func<TitleDetailModel> getModel)
        {
            var control = new SpeechControl
            {
                Name = "tts_product_detail_view",
                SpeechParts =
                {
                    IntroPart(getModel),
                    ButtonsPart(getModel)
                }
            };

            int sequence = 0;
            // Numbers the parts in list order, so the intro gets sequence 0 and the buttons get 1.
            control.SpeechParts.ForEach(x => x.Sequence = sequence++);

            return control;
        }

        public static ISpeechPart IntroPart(Func<TitleDetailModel> getModel)
        {
            var part = new SpeechPart
            {
                Name = TTSConstants.Intro,
                Loop = false,
                StartPause = 250,
                EndPause = 1500
            };

            // Refresh clears the part first so that repeated refreshes do not pile up texts or
            // events. The shared keys are added before TAB, which is mapped to TTSNextSpeechPart.
            part.Refresh = () =>
            {
                part.Clear();

                var model = getModel();
                // The item can be null when no browse item matches the selection; the name then
                // reads blank and the product details below are skipped.
                var item = GetBrowseItem(getModel);
                var product = item as DisplayProductModel;
                var primaryProduct = item?.Data as ITitleProduct;

                part.Events.AddRange(SharedEvents(model, item));

                part.Events.Add(new MapKeyPress { KeyCode = "TAB", Function = "TTSNextSpeechPart" });

                part.Texts.Add(new TextPart { Text = $"You have selected to hear more about {item?.Name}" });

                if (product == null)
                {
                    return;
                }

                if (product.OutOfStockVisibility == Visibility.Visible)
                {
                    part.Texts.Add(new TextPart { Text = "This title is currently out of stock."});
                }

                if (!String.IsNullOrWhiteSpace(product.Description))
                {
                    part.Texts.Add(new TextPart { Text = $"The synopsis is as follows: {product.Description}"});
                }

                // Each of these checks is false when the title data is missing or IsEmptyCase is
                // true, so cast, category and rating are skipped for such items.
                if (primaryProduct?.IsEmptyCase == false && product.StarringVisibility == Visibility.Visible)
                {
                    part.Texts.Add(new TextPart { Text = $"Starring: {((DisplayProductModel)item).Starring}" });
                }

                if (primaryProduct?.IsEmptyCase == false && !String.IsNullOrWhiteSpace(product.Genres))
                {
                    part.Texts.Add(new TextPart { Text = $"Category: {product.Genres}" });
                }

                if (primaryProduct?.IsEmptyCase == false && product.RatingVisibility == Visibility.Visible)
                {
                    part.Texts.Add(new TextPart { Text = $"{((DisplayProductModel)item).RatingLabel} {((DisplayProductModel)item).RatingDescription}" });
                }

                // Rental price and return time are always spoken once a display model is present,
                // even when the title data is missing.
                part.Texts.Add(new TextPart { Text = $"1-Night Rental: {((DisplayProductModel)item).OneNightPrice}" });
                part.Texts.Add(new TextPart { Text = $"Return: {((DisplayProductModel)item).OneNightReturnTime}" });

                // Both multi-night lines depend on HasMultiNightPrice, and missing title data
                // skips them.
                if (primaryProduct?.HasMultiNightPrice == true)
                {
                    part.Texts.Add(new TextPart { Text = $"Multi-Night Rental: {((DisplayProductModel)item).MultiNightPrice}" });
                }

                if (primaryProduct?.HasMultiNightPrice == true)
                {
                    part.Texts.Add(new TextPart { Text = $"Return: {((DisplayProductModel)item).MultiNightReturnTime}" });
                }

                if (item is DisplayProductModel displayProductModel && displayProductModel.ServiceFeeTextVisibility == Visibility.Visible)
                {
                    part.Texts.Add(new TextPart { Text = $"Service Fee: {(item as DisplayProductModel)?.ServiceFeeText}" });
                }

                // The deal text is spoken as it is, with no lead-in.
                if (primaryProduct?.HasDeal == true)
                {
                    part.Texts.Add(new TextPart { Text = ((DisplayProductModel)item).DealText });
                }
            };

            return part;
        }

        public static ISpeechPart ButtonsPart(Func<TitleDetailModel> getModel)
        {
            // Loop is true, so these prompts repeat, with a longer end pause than the intro.
            var part = new SpeechPart
            {
                Name = TTSConstants.Buttons,
                Loop = true,
                StartPause = 250,
                EndPause = 5000
            };

            part.Refresh = () =>
            {
                part.Clear();

                var model = getModel();
                var item = GetBrowseItem(getModel);
                var product = item as DisplayProductModel;
                // Unlike the intro, this part speaks nothing unless the item, its title data and
                // the display model are all present.
                var primaryProduct = item?.Data as ITitleProduct;
                if (product == null || primaryProduct == null)
                {
                    return;
                }
                // Removes every lowercase s from the title family name, so a name such as Movies
                // is spoken as Movie in the prompts.
                var type = primaryProduct.TitleFamily.ToString().Replace("s", "");

                part.Events.AddRange(SharedEvents(model, item));

                part.Events.Add(new MapKeyPress { KeyCode = "1", Function = "TTSSkipToSpeechPart", Value = TTSConstants.Intro });

                // ENTER sends a coming-soon title to the more-info handler instead of adding it to
                // the cart. The closure uses the model, item and title data captured during this
                // refresh.
                part.Events.Add(new MapKeyPressToAction
                {
                    KeyCode = "ENTER",
                    Action = () =>
                    {
                        if (primaryProduct.ComingSoon)
                        {
                            model.ProcessMoreInfoHit(item);
                            return;
                        }

                        model.ProcessAddProduct(item, null, primaryProduct.TitleType);
                    }
                });

                // Key 2 is mapped to the buy handler whether or not the buy prompt below is
                // spoken.
                part.Events.Add(new MapKeyPressToAction
                {
                    KeyCode = "2",
                    Action = () =>
                    {
                        model.ProcessBuyButtonHit(item, null);
                    }
                });

                // The add-to-cart prompt is spoken only when there is an enabled button for the
                // title's own format.
                if (product.ButtonData.Any(b => b.Format == primaryProduct.TitleType && b.IsEnabled))
                {
                    part.Texts.Add(new TextPart { Text = $"To add the {TitleTypeProperties.Properties[primaryProduct.TitleType].GetName(Resources.ResourceManager)} title {item.Name} to your cart, press Enter." });
                }

                if (product.ShowBuy == Visibility.Visible)
                {
                    part.Texts.Add(new TextPart { Text = $"To buy this {type} for ${primaryProduct.PurchasePrice}, press 2" });
                }

                if (product.OutOfStockVisibility == Visibility.Visible)
                {
                    part.Texts.Add(new TextPart { Text = $"{product.OutOfStockLine1Text} {product.OutOfStockLine2Text} {product.OutOfStockLine3Text} {product.OutOfStockLine4Text}" });
                }

                if (product.ComingSoonVisibility == Visibility.Visible)
                {
                    part.Texts.Add(new TextPart { Text = $"This title is coming soon. To set a reminder email, press ENTER."});
                }

                // This closing prompt is spoken even when none of the conditional prompts above
                // apply.
                part.Texts.Add(new TextPart { Text = $"To hear the description again, press 1. To hear the previous {type}'s description, press MINUS. To hear the next {type}'s description, press PLUS. To go back to browsing {type} titles, press CANCEL." });
            };

            return part;
        }

        private static IEnumerable<ISpeechPartEvent> SharedEvents(TitleDetailModel model, IBrowseItemModel item)
        {
            var list = new List<ISpeechPartEvent>();

            // The lifted comparison is false when the model, its browse control or either number
            // is null, so PLUS is offered only before the last page. Example: page 1 of 3 gets
            // PLUS but not MINUS, and page 3 of 3 gets only MINUS.
            if (model?.BrowseProductControlModel?.PageNumber < model?.BrowseProductControlModel?.TotalPages)
            {
                list.Add(new MapKeyPressToAction
                {
                    KeyCode = "PLUS",
                    Function = "TTSSkipToSpeechPart",
                    Value = TTSConstants.Intro,
                    Action = () =>
                    {
                        // The page number is read when the key is pressed, not when the event was
                        // built. Besides changing the page, the Function and Value send speech
                        // back to the intro.
                        model.BrowseProductControlModel.ProcessPageChanged(model.BrowseProductControlModel.PageNumber, model.BrowseProductControlModel.PageNumber + 1, PageChangeSource.NativeController);
                    }
                });
            }

            if (model?.BrowseProductControlModel?.PageNumber > 1)
            {
                list.Add(new MapKeyPressToAction
                {
                    KeyCode = "MINUS",
                    Function = "TTSSkipToSpeechPart",
                    Value = TTSConstants.Intro,
                    Action = () =>
                    {
                        model.BrowseProductControlModel.ProcessPageChanged(model.BrowseProductControlModel.PageNumber, model.BrowseProductControlModel.PageNumber - 1, PageChangeSource.NativeController);
                    }
                });
            }

            if (model != null)
            {
                // CANCEL needs only a model, so it is mapped even when neither paging key is.
                list.Add(new MapKeyPressToAction() { KeyCode = "CANCEL", Action = model.ProcessGoBackHit });
            }

            return list;
        }

        private static IBrowseItemModel GetBrowseItem(Func<TitleDetailModel> getModel)
        {
            // Invokes the getter again instead of reusing the caller's model, so it sees the model
            // current at this moment.
            var model = getModel?.Invoke();
            var isAda = ApplicationState.Instance.IsADAAccessible;
            var selectedProduct = Session.Session.Instance.BrowseState.BrowseSelectionSelectedProduct as ITitleProduct;

            return model?.BrowseProductControlModel?.BrowseItems?.FirstOrDefault(x =>
            {
                // In ADA mode a rollup selection is matched through IsAdaDefaultTitle. Otherwise
                // the item whose title data has the selected product's ID matches, and the first
                // match wins. The result is null when the model, its browse control or its items
                // are missing, or when nothing matches.
                return isAda && selectedProduct is TitleRollupProduct
                    ? Controllers.TitleRollupUtilities.IsAdaDefaultTitle(x.Data as ITitleProduct,
                        selectedProduct as TitleRollupProduct)
                    : (x.Data as ITitleProduct)?.ProductId == selectedProduct?.ProductId;
            });
        }
    }
}
