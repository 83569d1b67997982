/*
 * Builds the spoken accessibility script for a list of saved promo codes and points offers. It
 * fills the given ISpeechPart with TextPart sentences and MapKeyPressToAction key bindings. The
 * script covers the offer count, the promo already in the cart, paging, and one prompt per item on
 * the current page. Each key action changes the model or runs one of its commands, then calls
 * TTSRepeatSequence. SayPromoInfo and SayPointsOfferInfo add the spoken description of a single
 * item, and the cart is read through the service locator.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.UI.ControllersLogic;
using Brarito.Rental.UI.Models;
using System;
using System.Linq;
using Brarito.Core;

namespace Brarito.Rental.Services.Controllers
{
    public static class StoredPromoListTTSFunctions
    {
        /// <summary>
        /// Sentences and key bindings are appended in order, so they are spoken in the order they
        /// are added. The bindings for the next page, the previous page and each item are all
        /// registered on the same speech part.
        /// </summary>
        public static void AddPromoListTTS(PromoListLogic logic, ITextToSpeechService ttsService, ISpeechPart speechPart, IPromoListModel model)
        {
            speechPart.Texts.Add(new TextPart() { Text = $"You have a total of {model.StoredPromoCodes.Count} offers available." });

            string activePromoCode = string.Empty;

            // The property resolves the service again on each access, and the null-conditional
            // covers a locator that returns no cart service.
            if (RentalShoppingCartService?.CurrentRentalShoppingCart != null)
            {
                activePromoCode = RentalShoppingCartService.CurrentRentalShoppingCart.Promotion?.Name;
            }


            // Promotion?.Name can yield null, and IsNullOrEmpty treats null the same as an empty
            // string, so the cart check is skipped in both cases.
            if (!string.IsNullOrEmpty(activePromoCode))
            {
                // If the cart's promotion is not among the saved codes, appliedPromo is null and
                // the "in your bag" sentence is skipped.
                IPerksOfferListItem appliedPromo = model.StoredPromoCodes.FirstOrDefault(p => p is StoredPromoCodeModel storedPromo && storedPromo.PromoCode == activePromoCode);
                if (appliedPromo != null)
                {
                    speechPart.Texts.Add(new TextPart() { Text = "The offer " });
                    // The cast holds because the FirstOrDefault predicate above only matches
                    // StoredPromoCodeModel items.
                    SayPromoInfo(speechPart, (StoredPromoCodeModel)appliedPromo);
                    speechPart.Texts.Add(new TextPart() { Text = "is currently in your bag." });
                }
            }

            // A single page gets no paging speech or plus/minus bindings and goes straight to the
            // per-item prompts.
            if (model.NumberOfPages > 1)
            {
                speechPart.Texts.Add(new TextPart() { Text = $"There are {model.NumberOfPages} pages with up to {model.PromosPerPage} offers on each page." });
                speechPart.Texts.Add(new TextPart() { Text = $"You are currently viewing page {model.CurrentPageNumber}" });

                // On the last page there is no next-page binding. With 3 pages, page 3 offers only
                // MINUS and page 1 offers only PLUS.
                if (model.CurrentPageNumber < model.NumberOfPages)
                {
                    speechPart.Texts.Add(new TextPart() { Text = $"Press the plus key to go to the next page." });
                    speechPart.Events.Add(new MapKeyPressToAction()
                    {
                        KeyCode = "PLUS",
                        Action = () =>
                        {
                            // The page number changes before TTSRepeatSequence is called. The
                            // binding itself was built for the page that was current when the
                            // script was made.
                            model.CurrentPageNumber++;
                            logic.AddNextPagePressedAnalytics();
                            ttsService.TTSRepeatSequence();
                        }
                    });

                }
                if (model.CurrentPageNumber > 1)
                {
                    speechPart.Texts.Add(new TextPart() { Text = "Press the minus key to go to the previous page." });
                    speechPart.Events.Add(new MapKeyPressToAction()
                    {
                        KeyCode = "MINUS",
                        Action = () =>
                        {
                            model.CurrentPageNumber--;
                            logic.AddPreviousPagePressedAnalytics();
                            ttsService.TTSRepeatSequence();
                        }
                    });
                }
                // Chooses the singular sentence for exactly one offer and the plural one
                // otherwise, including zero.
                if (model.CurrentPagePromos.Count == 1)
                {
                    speechPart.Texts.Add(new TextPart() { Text = $"There is {model.CurrentPagePromos.Count} offer on this page." });
                }
                else
                {
                    speechPart.Texts.Add(new TextPart() { Text = $"There are {model.CurrentPagePromos.Count} offers on this page." });
                }
            }

            // Only the current page is prompted, and items that are neither of the two model types
            // get no speech or binding.
            foreach (IPerksOfferListItem item in model.CurrentPagePromos)
            {
                if (item is StoredPromoCodeModel)
                {
                    var promoInfo = (StoredPromoCodeModel)item;
                    // IsAdded picks both the verb and the key prefix. An unadded promo with
                    // AdaButtonNumber 3 binds "PLUS3", and an added one binds "MINUS3". These
                    // codes are distinct from the bare "PLUS"/"MINUS" used for paging.
                    string addOrRemove = promoInfo.IsAdded ? "remove" : "add";
                    string plusOrMinus = promoInfo.IsAdded ? "MINUS" : "PLUS";
                    speechPart.Texts.Add(new TextPart() { Text = $"To {addOrRemove} the promo " });
                    SayPromoInfo(speechPart, promoInfo);
                    speechPart.Texts.Add(new TextPart() { Text = $"Press {plusOrMinus} then {promoInfo.AdaButtonNumber}." });

                    speechPart.Events.Add(new MapKeyPressToAction()
                    {
                        KeyCode = $"{plusOrMinus}{promoInfo.AdaButtonNumber}",
                        Action = () =>
                        {
                            // The lambda captures this item's model, so the command toggles the
                            // promo that was spoken, not one looked up when the key is pressed.
                            model.AddOrRemovePromoCommand.Execute(promoInfo);
                            ttsService.TTSRepeatSequence();
                        }
                    });
                }
                else if (item is PerksOfferListItemModel)
                {
                    var offerInfo = (PerksOfferListItemModel)item;

                    // The comparison with "Completed" is exact and case-sensitive. Completed
                    // offers get a congratulation sentence and no key binding.
                    if (offerInfo.OfferStatus != "Completed")
                    {
                        speechPart.Texts.Add(new TextPart() { Text = $"To hear the details about the offer " });
                        SayPointsOfferInfo(speechPart, offerInfo);
                        speechPart.Texts.Add(new TextPart() { Text = $"Press Plus then {offerInfo.AdaButtonNumber}." });

                        speechPart.Events.Add(new MapKeyPressToAction()
                        {
                            KeyCode = $"PLUS{offerInfo.AdaButtonNumber}",
                            Action = () =>
                            {
                                offerInfo.DetailsButtonCommand.Execute(offerInfo);
                                ttsService.TTSRepeatSequence();
                            }
                        });
                    }
                    else
                    {
                        speechPart.Texts.Add(new TextPart() { Text = $"Congrats! you earned " + offerInfo.OfferValueText + " points for completing " + offerInfo.Name + "" });
                    }
                }
            }
        }

        /// <summary>
        /// Joins value, name, time to complete and description into one TextPart, with a space
        /// after each part.
        /// </summary>
        private static void SayPointsOfferInfo(ISpeechPart speechPart, PerksOfferListItemModel offerInfo)
        {
            speechPart.Texts.Add(new TextPart()
            {
                Text = offerInfo.OfferValueText + " points "
                + offerInfo.Name + " "
                + offerInfo.TimeToComplete + " "
                + offerInfo.Description + " "
            });
        }

        /// <summary>
        /// Speaks only the description and the expiration text, each followed by a comma, as one
        /// TextPart.
        /// </summary>
        public static void SayPromoInfo(ISpeechPart speechPart, StoredPromoCodeModel promoInfo)
        {
            var maskedPromoCode = GetMaskedPromoCodeEndCharacters(promoInfo.MaskedPromoCode);
            speechPart.Texts.Add(new TextPart()
            {
                Text = promoInfo.PromoCodeDescription + ", " + promoInfo.PromoCodeExpirationText + ","
            });
        }

        public static string GetMaskedPromoCodeEndCharacters(string maskedPromoCode)
        {
            // Takes at most the last four characters. Math.Max stops the start index going
            // negative, so "AB" is kept whole and yields "A, B  ". The argument must be non-null.
            var lastFourDigitsOfCode = maskedPromoCode.Substring(Math.Max(0, maskedPromoCode.Length - 4));

            // Build a new string that separates the last four as a, b, c, d
            string sendItToTTS = string.Empty;

            foreach (char item in lastFourDigitsOfCode)
            {
                // Each character is followed by a comma when it is 'A' and by a space otherwise,
                // then one more space. So "1234" becomes "1  2  3  4  ".
                sendItToTTS = $"{sendItToTTS}{string.Format("{0}{1} ", item, item == 'A' ? ',' : ' ')}";
            }

            return sendItToTTS;
        }

        /// <summary>
        /// Not cached: every use asks ServiceLocator again, so a replaced registration takes effect
        /// at the next access.
        /// </summary>
        private static IRentalShoppingCartService RentalShoppingCartService => ServiceLocator.Instance.GetService<IRentalShoppingCartService>();
    }
}
