/*
 * Builds the text-to-speech script for the new-cart confirmation screen. It is a SpeechControl
 * holding ordered speech parts that announce the cart size, each cart title with its price, the
 * pricing totals, the key options and finally the daily rental charge note. Each part fills its
 * texts and key mappings lazily in a Refresh delegate. The cart parts use a view model fetched
 * once when the control is built, while the daily rental part fetches it again on every refresh.
 * All cart parts share the same key mappings, so ENTER, the cancel key and 5 work at any point in
 * the cart script.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Promotion;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using Brarito.Rental.UI.Views;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brarito.Rental.Services.Controllers
{
    public class NewCartConfirmViewTextToSpeech
    {
        public static ISpeechControl GetSpeechControl(Func<NewCartConfirmViewModel> getBrowseViewModelFunction, NewCartConfirmviewParameters parameters)
        {
            ISpeechControl speechControl = new SpeechControl();

            speechControl.Name = "tts_confirm_cart_view";

            //// Cart Items
            AddSpeechPartListCartItems(speechControl, getBrowseViewModelFunction, parameters);

            //// Generic Title Rentals
            AddSpeechPartDailyRentalCharge(speechControl, getBrowseViewModelFunction);
            // Runs after both builder methods, so every part, including the daily rental one, gets
            // the back-reference to its owning control.
            speechControl.SpeechParts.ForEach(x => x.SpeechControl = speechControl);
            return speechControl;
        }

        /// <summary>
        /// Part names double as jump targets: the 5 key skips to DailyRentalCharge by this name,
        /// and the buttons part points back to ListCartItemsStart.
        /// </summary>
        private class TTSConstants
        {
            public const string ListCartItemsStart = "ListCartItemsStart";
            public const string CartItem = "CartItem";
            public const string CartTotals = "CartTotals";
            public const string CartButtons = "CartButtons";
            public const string DailyRentalCharge = "DailyRentalCharges";
        }

        /// <summary>
        /// Looked up through the service on each read, so it reflects the live cart; yields 0 when
        /// the service or its current cart is null.
        /// </summary>
        private static int CartCount
        {
            get
            {
                int cartCount = 0;

                if (RentalShoppingCartService?.CurrentRentalShoppingCart != null)
                {
                    cartCount = RentalShoppingCartService.CurrentRentalShoppingCart.Count;
                }

                return cartCount;
            }
        }


        //// ListCartItemsStart SpeechPart - represents index #2
        private static void AddSpeechPartListCartItems(ISpeechControl speechControl, Func<NewCartConfirmViewModel> getShoppingCartViewModelFunction, NewCartConfirmviewParameters parameters)
        {
            // Sequence counter for the parts after the header. Cart items start at 3 and the
            // totals and buttons parts take the next values; with two titles the items get 3 and
            // 4, totals 5 and buttons 6.
            int sequenceInput = 3;
            // Fetched once here and captured by every Refresh closure below, so later refreshes
            // speak this same view model instance.
            var viewModel = getShoppingCartViewModelFunction.Invoke();

            SpeechPart speechPart = new SpeechPart
            {
                Sequence = 2,
                Name = TTSConstants.ListCartItemsStart,
                Loop = false,
                StartPause = 1000,
                EndPause = 0
            };

            speechPart.Refresh = () =>
            {
                speechPart.Clear();

                if (viewModel != null)
                {
                    AddListCartItemsEvents(speechPart, viewModel, parameters);
                    // Pluralizes by count: 1 gives "Your cart has 1 title.", while 0 or 3 give
                    // "titles".
                    speechPart.Texts.Add(new TextPart { Text = $"Your cart has {CartCount} title{(CartCount != 1 ? "s" : null)}." });
                    if (CartCount > 0)
                    {
                        speechPart.Texts.Add(new TextPart { Text = $"The titles in your cart are as follows:" });
                    }

                }
            };

            speechControl.SpeechParts.Add(speechPart);

            //// Add index #3 - each cart item
            if (viewModel != null && CartCount > 0)
            {
                int i = 0;
                var speechParts = new List<SpeechPart>();
                foreach (var displayModel in viewModel.DisplayProductModels)
                {
                    var eachCartItem = (IRentalShoppingCartTitleItem)displayModel.Data;
                    // Copy of the loop counter for the closure, because capturing i directly would
                    // make every Refresh see its final value. Since parts are appended in loop
                    // order, this index is also the item's slot in speechParts.
                    int speechPartIndex = i;

                    speechParts.Add(new SpeechPart
                    {
                        Sequence = sequenceInput++,
                        Name = TTSConstants.CartItem + i.ToString(),
                        Loop = false,
                        StartPause = 500,
                        EndPause = 0
                    });

                    speechParts[speechPartIndex].Refresh = delegate ()
                    {
                        speechParts[speechPartIndex].Clear();
                        if (viewModel != null)
                        {
                            AddListCartItemsEvents(speechParts[speechPartIndex], viewModel, parameters);

                            // Takes the amount from the first promotion item whose cart item has
                            // the same ProductId, or 0 when none matches.
                            var promotionAmount = ServiceLocator.Instance.GetService<IPromotionService>().GetPromotion().PromotionItems.FirstOrDefault(promotionItem => promotionItem.RentalShoppingCartItem.ProductId == eachCartItem.ProductId)?.PromotionAmount ?? 0M;
                            string amount = null;
                            // Rentals speak the plain price followed by the action. Other actions
                            // replace the first "|" in the second description line with the price
                            // less the promotion; 5.00 with a 1.50 promotion is spoken as 3.50 in
                            // currency format.
                            if (eachCartItem?.Action == RentalShoppingCartItemAction.Rent)
                            {
                                amount = $"{eachCartItem.Price:C} {eachCartItem.Action}";
                            }
                            else
                            {
                                amount = displayModel.ProductDescriptionLine2Text.ReplaceFirst("|", $"{eachCartItem?.Price - promotionAmount:C}. ");
                            }
                            speechParts[speechPartIndex].Texts.Add(new TextPart { Text = $"{eachCartItem?.Action} title {displayModel.Name} {amount}." });
                        }
                    };

                    speechControl.SpeechParts.Add(speechParts[i]);
                    i++;
                }
            }

            //// Add cart totals
            var speechPart2 = new SpeechPart
            {
                Sequence = sequenceInput++,
                Name = TTSConstants.CartTotals,
                Loop = false,
                StartPause = 500,
                EndPause = 0
            };

            speechPart2.Refresh = () =>
            {
                speechPart2.Clear();

                if (viewModel != null)
                {
                    AddListCartItemsEvents(speechPart2, viewModel, parameters);
                    // The discount line is spoken only when there is discount text, and any "-" is
                    // stripped so a displayed negative amount is read as a positive one.
                    if (!string.IsNullOrEmpty(viewModel?.PricingModel?.DiscountValueText))
                    {
                        speechPart2.Texts.Add(new TextPart { Text = $"The discount amount is {viewModel?.PricingModel?.DiscountValueText.Replace("-", string.Empty)}." });
                    }
                    // The service fee is announced only when its line is visible on screen.
                    if (viewModel?.PricingModel?.ServiceFeeLineVisibility == System.Windows.Visibility.Visible)
                    {
                        speechPart2.Texts.Add(new TextPart { Text = $"The service fee is {viewModel?.PricingModel?.ServiceFeeValueText}." });
                    }
                    speechPart2.Texts.Add(new TextPart { Text = $"The subtotal amount is {viewModel?.PricingModel?.SubtotalValueText} and the tax is {viewModel?.PricingModel?.TaxValueText}." });
                    speechPart2.Texts.Add(new TextPart { Text = $"The total amount that will be charged to your credit card will be ${viewModel?.PricingModel?.TotalValueText}." });
                }
            };

            speechControl.SpeechParts.Add(speechPart2);

            //// Add cart buttons
            var speechPart3 = new SpeechPart
            {
                Sequence = sequenceInput++,
                Name = TTSConstants.CartButtons,
                Loop = false,
                StartPause = 0,
                EndPause = 37000
            };

            // The spoken choices mirror AddListCartItemsEvents: DealChange offers are told to
            // press Plus and other offers Cancel, matching the keys actually mapped. This part
            // ends with a 37000 ms pause, and its Jump expression names ListCartItemsStart for
            // both success and failure.
            speechPart3.Refresh = () =>
            {
                speechPart3.Clear();

                if (viewModel != null)
                {
                    AddListCartItemsEvents(speechPart3, viewModel, parameters);
                    speechPart3.Texts.Add(new TextPart { Text = $"To continue with checkout including the added item and discount, press ENTER." });
                    if (parameters.SelectedOffer.DiscountType == OfferDiscountType.DealChange)
                    {
                        speechPart3.Texts.Add(new TextPart { Text = $"To update your cart, press Plus." });
                    }
                    else
                    {
                        speechPart3.Texts.Add(new TextPart { Text = $"To remove the new item and offer and continue with your original cart, press Cancel." });
                    }
                    speechPart3.Texts.Add(new TextPart { Text = $"By paying with credit card you agree to the terms." });
                    speechPart3.Texts.Add(new TextPart { Text = $"To know more about our daily rental charges, press 5." });
                }
                // Assigned outside the null check, so it is set even when the view model is null.
                speechPart3.RegularExpression = new RegularExpression { Expression = "Jump", Value = "Jump", Success = TTSConstants.ListCartItemsStart, Failure = TTSConstants.ListCartItemsStart };
            };

            speechControl.SpeechParts.Add(speechPart3);
        }

        /// <summary>
        /// Wires the key map shared by every cart part: TAB to the next snippet, ENTER to submit, a
        /// cancel key whose name depends on the offer type, and 5 to skip to the daily rental part
        /// by name. PLUS and CANCEL both run CancelButtonCommand; only the key name differs.
        /// </summary>
        private static void AddListCartItemsEvents(ISpeechPart speechPart, NewCartConfirmViewModel shoppingCartViewModel, NewCartConfirmviewParameters parameters)
        {
            AddNextAudioSnippetEvent(speechPart);
            speechPart.Events.Add(new MapKeyPressToAction { KeyCode = "ENTER", Action = () => { shoppingCartViewModel.SubmitButtonCommand.Execute(null); } });
            if (parameters.SelectedOffer.DiscountType == OfferDiscountType.DealChange)
            {
                speechPart.Events.Add(new MapKeyPressToAction { KeyCode = "PLUS", Action = () => { shoppingCartViewModel.CancelButtonCommand.Execute(null); } });
            }
            else
            {
                speechPart.Events.Add(new MapKeyPressToAction { KeyCode = "CANCEL", Action = () => { shoppingCartViewModel.CancelButtonCommand.Execute(null); } });
            }

            speechPart.Events.Add(new MapKeyPress { KeyCode = "5", Function = "TTSSkipToSpeechPart", Value = TTSConstants.DailyRentalCharge });
        }

        //// Daily Rental Charges SpeechPart - represents index #11
        private static void AddSpeechPartDailyRentalCharge(ISpeechControl speechControl, Func<NewCartConfirmViewModel> getShoppingCartViewModelFunction)
        {
            // Sequence 11 places this part after the cart parts, and it gets no key events of its
            // own.
            SpeechPart speechPart = new SpeechPart
            {
                Sequence = 11,
                Name = TTSConstants.DailyRentalCharge,
                Loop = false,
                StartPause = 0,
                EndPause = 0
            };

            speechPart.Refresh = () =>
            {
                speechPart.Clear();
                // The passive sale note is always spoken; the service fee text is added only when
                // the view model exists and shows that text.
                speechPart.Texts.Add(new TextPart { Text = Resources.passive_sale_note });
                var viewModel = getShoppingCartViewModelFunction.Invoke();

                if (viewModel != null && viewModel.ServiceFeeTextVisibility == System.Windows.Visibility.Visible)
                {
                    speechPart.Texts.Add(new TextPart { Text = viewModel.ServiceFeeText });
                }
            };

            speechControl.SpeechParts.Add(speechPart);
        }

        private static void AddNextAudioSnippetEvent(ISpeechPart speechPart)
        {
            speechPart.Events.Add(new MapKeyPress { KeyCode = "TAB", Function = "TTSNextAudioSnippet" });
        }

        /// <summary>
        /// Resolved from the ServiceLocator on every access, never cached.
        /// </summary>
        private static IRentalShoppingCartService RentalShoppingCartService
        {
            get
            {
                return ServiceLocator.Instance.GetService<IRentalShoppingCartService>();
            }
        }
    }
}
