/*
 * Builds the text-to-speech script for the kiosk shopping cart screen as one SpeechControl holding
 * ordered, named speech parts. GetSpeechControl creates every part once. Each part's Refresh
 * delegate then clears it and rebuilds its spoken text and key mappings from the view model and
 * the rental shopping cart service. Flow between parts goes by name: the check part jumps either
 * to the empty-cart part or to the item listing, and the button instructions at the end of the
 * listing jump back to the listing. Key 5 skips to the daily rental charge part, and that part's
 * keys return to the check part. The number of per-item parts is fixed when the control is built.
 */
using Brarito.KioskEngine.Environment.TextToSpeech;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.Model.Kiosk.Configurations;

namespace Brarito.Rental.Services.Controllers
{
	public class ShoppingCartViewTextToSpeech
	{
        /// <summary>
        /// Speech part names used both as each part's Name and as targets of jumps and skip-to key
        /// mappings, so a part is found by its value here, e.g. "DailyRentalCharges" rather than
        /// the constant's own name.
        /// </summary>
        private class TTSConstants
        {
            public const string CheckForCartEmpty = "CheckForCartEmpty";
            public const string CartIsEmpty = "CartIsEmpty";
            public const string ListCartItemsStart = "ListCartItemsStart";
            public const string CartItem = "CartItem";
            public const string CartTotals = "CartTotals";
            public const string CartButtons = "CartButtons";
            public const string DailyRentalCharge = "DailyRentalCharges";
        }

        /// <summary>
        /// Adds the parts in a fixed order: check, empty cart, listing (start, items, totals,
        /// buttons), then daily charges. The delegate is kept and called again inside each Refresh
        /// so the view model is read when a part is spoken rather than only once.
        /// </summary>
        public static ISpeechControl GetSpeechControl(Func<UI.Models.ShoppingCartViewModel> getBrowseViewModelFunction)
        {
            ISpeechControl speechControl = new SpeechControl { Name = "tts_shopping_cart_view" };

            AddSpeechPartCheckForCartEmpty(speechControl);
            AddSpeechPartCartIsEmpty(speechControl, getBrowseViewModelFunction);
            AddSpeechPartListCartItems(speechControl, getBrowseViewModelFunction);
            AddSpeechPartDailyRentalCharge(speechControl, getBrowseViewModelFunction);

            // Runs after every part has been added, so each part, including the per-item ones,
            // gets the back-reference to its owning control.
            speechControl.SpeechParts.ForEach(x => { x.SpeechControl = speechControl; });

            return speechControl;
        }

        /// <summary>
        /// Sequence 0 entry point: this part speaks nothing and only decides which branch follows.
        /// </summary>
        private static void AddSpeechPartCheckForCartEmpty(ISpeechControl speechControl)
        {
            ISpeechPart speechPart = new SpeechPart
            {
                Sequence = 0,
                Name = TTSConstants.CheckForCartEmpty,
                StartPause = 250
            };

            speechPart.Refresh = () =>
            {
                speechPart.Clear();

                // Chosen on every refresh, so a cart emptied or filled since the control was built
                // still routes correctly, e.g. CartCount 0 goes to CartIsEmpty and 2 goes to
                // ListCartItemsStart.
                var next = CartCount == 0 ? TTSConstants.CartIsEmpty : TTSConstants.ListCartItemsStart;

                // Success and Failure name the same part, so whatever the match result, playback
                // moves to the chosen branch.
                speechPart.RegularExpression = new RegularExpression
                {
                    Expression = "Jump",
                    Value = "Jump",
                    Success = next,
                    Failure = next
                };
            };

            speechControl.SpeechParts.Add(speechPart);
        }

        /// <summary>
        /// Yields 0 when the service cannot be resolved or has no current cart, so callers can
        /// compare it without null checks. Each read resolves the service again through the
        /// locator.
        /// </summary>
        private static int CartCount
        {
            get
            {
                var count = 0;
                if (RentalShoppingCartService?.CurrentRentalShoppingCart != null)
                {
                    count = RentalShoppingCartService.CurrentRentalShoppingCart.Count;
                }
                return count;
            }
        }

        /// <summary>
        /// Looping part with a five second end pause, so the empty-cart message and its key prompts
        /// repeat until a key moves the user elsewhere.
        /// </summary>
        private static void AddSpeechPartCartIsEmpty(ISpeechControl speechControl, Func<UI.Models.ShoppingCartViewModel> getShoppingCartViewModelFunction)
        {
            var speechPart = new SpeechPart
            {
                Sequence = 1,
                Name = TTSConstants.CartIsEmpty,
                Loop = true,
                StartPause = 1000,
                EndPause = 5000
            };

            speechPart.Refresh = () =>
            {
                speechPart.Clear();

                var browseViewModel = getShoppingCartViewModelFunction();

                // With no view model the part is left empty after Clear, with neither text nor key
                // mappings.
                if (browseViewModel != null)
                {
                    // Only CANCEL, 3 and possibly 4 are mapped here; the pay, promo and terms keys
                    // of the listing are not available on an empty cart.
                    speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "CANCEL", Action = () => browseViewModel.ProcessOnBackButtonClicked() });
                    speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "3", Action = () => { browseViewModel.ProcessOnUpdateBagButtonClicked(); } });

                    speechPart.Texts.Add(new TextPart { Text = "Your Cart is Empty." });
                    speechPart.Texts.Add(new TextPart { Text = "To go back to the previous screen, Press the CANCEL key." });
                    speechPart.Texts.Add(new TextPart { Text = "To update you cart, press 3." });

                    AddSignInOrUsePointsEvent(speechPart, browseViewModel);
                    AddSignInOrUsePointsText(speechPart, browseViewModel);
                }
            };

            speechControl.SpeechParts.Add(speechPart);
        }

        /// <summary>
        /// Sign-in takes precedence over use-points when both are visible; when neither is visible
        /// key 4 stays unmapped. The same test order as AddSignInOrUsePointsText keeps the spoken
        /// prompt and the mapped action in step.
        /// </summary>
        private static void AddSignInOrUsePointsEvent(ISpeechPart speechPart, UI.Models.ShoppingCartViewModel shoppingCartViewModel)
        {
            if (shoppingCartViewModel.SignInButtonVisibility == System.Windows.Visibility.Visible)
            {
                speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "4", Action = () => { shoppingCartViewModel.ProcessOnSignInButtonClicked(); } });
            }
            else if (shoppingCartViewModel.UsePointsButtonVisibility == System.Windows.Visibility.Visible)
            {
                speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "4", Action = () => { shoppingCartViewModel.ProcessOnUsePointsButtonClicked(); } });
            }
        }

        /// <summary>
        /// Mirrors AddSignInOrUsePointsEvent so "press 4" is only announced when key 4 has an
        /// action.
        /// </summary>
        private static void AddSignInOrUsePointsText(ISpeechPart speechPart, UI.Models.ShoppingCartViewModel shoppingCartViewModel)
        {
            if (shoppingCartViewModel.SignInButtonVisibility == System.Windows.Visibility.Visible)
            {
                speechPart.Texts.Add(new TextPart { Text = "To sign in press 4." });
            }
            else if (shoppingCartViewModel.UsePointsButtonVisibility == System.Windows.Visibility.Visible)
            {
                speechPart.Texts.Add(new TextPart { Text = "To use points press 4." });
            }
        }

        /// <summary>
        /// Builds the listing branch: a start part at sequence 2, one part per title item from
        /// sequence 3 on, then a totals part and a buttons part. With two items the items get 3 and
        /// 4, totals 5 and buttons 6.
        /// </summary>
        private static void AddSpeechPartListCartItems(ISpeechControl speechControl, Func<UI.Models.ShoppingCartViewModel> getShoppingCartViewModelFunction)
        {
            var sequence = 3;

            var speechPart = new SpeechPart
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

                var currentViewModel = getShoppingCartViewModelFunction();
                if (currentViewModel != null)
                {
                    // Every part of the listing branch gets the same key map through
                    // AddListCartItemsEvents, so keys work no matter which sentence is being read.
                    AddListCartItemsEvents(speechPart, currentViewModel);
                    // Pluralizes on the count, e.g. 1 gives "Your cart has 1 title." and 0 gives
                    // "Your cart has 0 titles."
                    speechPart.Texts.Add(new TextPart { Text = $"Your cart has {CartCount} title{(CartCount != 1 ? "s" : null)}." });
                    if (CartCount > 0)
                    {
                        speechPart.Texts.Add(new TextPart { Text = "The titles in your cart are as follows:" });
                    }
                }
            };

            speechControl.SpeechParts.Add(speechPart);

            // Item parts are created only if a view model and a non-empty cart exist at build
            // time; items added later get no part of their own until the control is rebuilt.
            var shoppingCartViewModel = getShoppingCartViewModelFunction();
            if (shoppingCartViewModel != null && CartCount > 0)
            {
                var speechParts = new List<SpeechPart>();
                var speechPartIndex = 0;

                foreach (var eachCartItem in RentalShoppingCartService.CurrentRentalShoppingCart.TitleItems)
                {
                    // A copy of the loop index made for the Refresh closure; closing over
                    // speechPartIndex would see its final value after the loop. It also matches
                    // the item's position in speechParts and in DisplayProductModels.
                    var itemIndex = speechPartIndex;

                    speechParts.Add(new SpeechPart
                    {
                        Sequence = sequence++,
                        Name = TTSConstants.CartItem + speechPartIndex,
                        Loop = false,
                        StartPause = 500,
                        EndPause = 0
                    });

                    speechParts[itemIndex].Refresh = () =>
                    {
                        speechParts[itemIndex].Clear();

                        var shoppingCartViewModelInner = getShoppingCartViewModelFunction();
                        if (shoppingCartViewModelInner != null)
                        {
                            AddListCartItemsEvents(speechParts[itemIndex], shoppingCartViewModelInner);

                            // Display data comes from the view model fetched when the control was
                            // built, indexed by the item's position in the cart.
                            var cartItemModel = shoppingCartViewModel.DisplayProductModels[itemIndex];

                            string priceText = null;
                            // Rent items speak the formatted currency price followed by the
                            // action, e.g. a rent at 1.99 yields "$1.99 Rent" under a US culture.
                            // Other actions take ProductDescriptionLine2Text with its "|" handed
                            // to ReplaceFirst along with the price and ". ".
                            if (eachCartItem.Action == Rental.Model.ShoppingCart.RentalShoppingCartItemAction.Rent)
                            {
                                priceText = $"{eachCartItem.Price:C} {eachCartItem.Action}";
                            }
                            else
                            {
                                priceText = cartItemModel.ProductDescriptionLine2Text.ReplaceFirst("|", $"{eachCartItem.Price:C}. ");
                            }

                            // Sentence shape is "<action> title <name> <priceText>.", so the
                            // action word can be spoken twice for rentals.
                            speechParts[itemIndex].Texts.Add(new TextPart { Text = $"{eachCartItem.Action} title {cartItemModel.Name} {priceText}." });
                        }
                    };

                    speechControl.SpeechParts.Add(speechParts[speechPartIndex]);

                    speechPartIndex++;
                }
            }

            var speechPartNext = new SpeechPart
            {
                Sequence = sequence++,
                Name = TTSConstants.CartTotals,
                Loop = false,
                StartPause = 500,
                EndPause = 0
            };

            // Pricing lines read the view model captured at build time through null-conditional
            // access, so missing pricing data yields empty values in the sentence instead of an
            // exception.
            speechPartNext.Refresh = () =>
            {
                speechPartNext.Clear();

                var currentViewModel = getShoppingCartViewModelFunction();
                if (currentViewModel != null)
                {
                    AddListCartItemsEvents(speechPartNext, currentViewModel);

                    if (!string.IsNullOrEmpty(shoppingCartViewModel?.PricingModel?.DiscountValueText))
                    {
                        // The minus sign is removed so the discount is spoken as a plain amount.
                        speechPartNext.Texts.Add(new TextPart { Text = $"The discount amount is {shoppingCartViewModel?.PricingModel?.DiscountValueText.Replace("-", string.Empty)}." });
                    }

                    if (shoppingCartViewModel?.PricingModel?.ServiceFeeLineVisibility == System.Windows.Visibility.Visible)
                    {
                        speechPartNext.Texts.Add(new TextPart { Text = $"The service fee is {shoppingCartViewModel?.PricingModel?.ServiceFeeValueText}." });
                    }

                    speechPartNext.Texts.Add(new TextPart { Text = $"The subtotal amount is {shoppingCartViewModel?.PricingModel?.SubtotalValueText} and the tax is {shoppingCartViewModel?.PricingModel?.TaxValueText}." });
                    speechPartNext.Texts.Add(new TextPart { Text = $"The total amount that will be charged to your credit card will be ${shoppingCartViewModel?.PricingModel?.TotalValueText}." });

                    if (shoppingCartViewModel?.PointsEstimateVisibility == System.Windows.Visibility.Visible)
                    {
                        speechPartNext.Texts.Add(new TextPart { Text = $"{$"You'll earn {shoppingCartViewModel?.PointsEstimateText}"} for the stuff in your bag." });
                    }
                }
            };

            speechControl.SpeechParts.Add(speechPartNext);

            // Last part of the listing branch; its 37 second end pause leaves time for a key press
            // before the branch starts again.
            var speechPartNext2 = new SpeechPart
            {
                Sequence = sequence++,
                Name = TTSConstants.CartButtons,
                Loop = false,
                StartPause = 0,
                EndPause = 37000
            };

            speechPartNext2.Refresh = () =>
            {
                speechPartNext2.Clear();

                var currentViewModel = getShoppingCartViewModelFunction();
                if (currentViewModel != null)
                {
                    AddListCartItemsEvents(speechPartNext2, currentViewModel);

                    // The button state is read from currentViewModel, fetched on this refresh.
                    if (currentViewModel.PayButtonEnabled)
                    {
                        speechPartNext2.Texts.Add(new TextPart { Text = "To pay with a credit card, press ENTER." });
                    }

                    speechPartNext2.Texts.Add(new TextPart { Text = "To update your cart press 3." });

                    if (currentViewModel.PromoCodeButtonEnabled)
                    {
                        // A missing session or promo list gives a null count, and a null int?
                        // compares false with 0, so the generic promo prompt is used.
                        var session = Session.Session.Instance?.PersonalizationSession;
                        var numOfStoredPromoCodes = session?.StoredPromoCodes?.Count;

                        string value;
                        if (numOfStoredPromoCodes > 0)
                        {
                            var num = session.StoredPromoCodes.Count;
                            // One stored code gives "You have 1 promo available. If you would like
                            // to use it now, press 1."; three give "promos" and "one".
                            value = $"You have {num} promo{(num > 1 ? "s" : "")} available. If you would like to use {(num > 1 ? "one" : "it")} now, ";
                        }
                        else
                        {
                            value = $"If you have a promo code, and would like to use it now, ";
                        }

                        value += $"press 1.";

                        speechPartNext2.Texts.Add(new TextPart { Text = value });
                    }

                    speechPartNext2.Texts.Add(new TextPart { Text = "By paying with credit card you agree to the terms." });
                    speechPartNext2.Texts.Add(new TextPart { Text = "To hear our terms and privacy in full, press 2." });
                    speechPartNext2.Texts.Add(new TextPart { Text = "To go back to the previous screen, press the CANCEL key." });

                    AddSignInOrUsePointsText(speechPartNext2, currentViewModel);

                    speechPartNext2.Texts.Add(new TextPart { Text = "To know more about our daily rental charges, press 5." });
                }

                // Set outside the view model check, so even an empty buttons part still jumps back
                // to ListCartItemsStart and the listing repeats.
                speechPartNext2.RegularExpression = new RegularExpression
                {
                    Expression = "Jump",
                    Value = "Jump",
                    Success = TTSConstants.ListCartItemsStart,
                    Failure = TTSConstants.ListCartItemsStart
                };
            };

            speechControl.SpeechParts.Add(speechPartNext2);
        }

        /// <summary>
        /// Common key map for every listing part: TAB to the next snippet, ENTER and 1 only when
        /// pay or promo are enabled, 2, CANCEL and 3 always, 5 to daily charges, and 4 for sign-in
        /// or points. Actions capture the view model passed in, which may differ from one refresh
        /// to the next.
        /// </summary>
        private static void AddListCartItemsEvents(ISpeechPart speechPart, UI.Models.ShoppingCartViewModel shoppingCartViewModel)
        {
            AddNextAudioSnippetEvent(speechPart);

            if (shoppingCartViewModel.PayButtonEnabled)
            {
                speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "ENTER", Action = () => { shoppingCartViewModel.ProcessOnPayButtonClicked(); } });
            }

            if (shoppingCartViewModel.PromoCodeButtonEnabled)
            {
                speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "1", Action = () => { shoppingCartViewModel.ProcessOnPromoCodeButtonClicked(); } });
            }

            speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "2", Action = () => { shoppingCartViewModel.ProcessOnTermsAndPrivacyButtonClicked(); } });
            speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "CANCEL", Action = () => { shoppingCartViewModel.ProcessOnBackButtonClicked(); } });
            speechPart.Events.Add(new MapKeyPressToAction() { KeyCode = "3", Action = () => { shoppingCartViewModel.ProcessOnUpdateBagButtonClicked(); } });
            // Unlike the action mappings, this maps the key to a named engine function with the
            // target part's name as its value.
            speechPart.Events.Add(new MapKeyPress() { KeyCode = "5", Function = "TTSSkipToSpeechPart", Value = TTSConstants.DailyRentalCharge });

            AddSignInOrUsePointsEvent(speechPart, shoppingCartViewModel);
        }

        /// <summary>
        /// Reached by key 5 from the listing. Its sequence is fixed at 11, not taken from the
        /// running counter used for the listing parts.
        /// </summary>
        private static void AddSpeechPartDailyRentalCharge(ISpeechControl speechControl, Func<UI.Models.ShoppingCartViewModel> getShoppingCartViewModelFunction)
        {
            var speechPart = new SpeechPart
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

                // These four keys are mapped before the view model check, so leaving this part
                // works even with no view model, and they restart at the cart-empty check instead
                // of returning to the item that was being read.
                speechPart.Events.Add(new MapKeyPress() { KeyCode = "TAB", Function = "TTSSkipToSpeechPart", Value = TTSConstants.CheckForCartEmpty });
                speechPart.Events.Add(new MapKeyPress() { KeyCode = "CANCEL", Function = "TTSSkipToSpeechPart", Value = TTSConstants.CheckForCartEmpty });
                speechPart.Events.Add(new MapKeyPress() { KeyCode = "MINUS", Function = "TTSSkipToSpeechPart", Value = TTSConstants.CheckForCartEmpty });
                speechPart.Events.Add(new MapKeyPress() { KeyCode = "ENTER", Function = "TTSSkipToSpeechPart", Value = TTSConstants.CheckForCartEmpty });

                // The resource note is always spoken; the service fee text is added only when its
                // line is visible on screen.
                speechPart.Texts.Add(new TextPart { Text = UI.Properties.Resources.passive_sale_note });

                var shoppingCartViewModel = getShoppingCartViewModelFunction();
                if (shoppingCartViewModel != null)
                {
                    if (shoppingCartViewModel.ServiceFeeTextVisibility == System.Windows.Visibility.Visible)
                    {
                        speechPart.Texts.Add(new TextPart { Text = shoppingCartViewModel.ServiceFeeText });
                    }
                }
            };

            speechControl.SpeechParts.Add(speechPart);
        }

        /// <summary>
        /// TAB advances to the next audio snippet through the engine function rather than a view
        /// model action.
        /// </summary>
        private static void AddNextAudioSnippetEvent(ISpeechPart speechPart)
        {
            speechPart.Events.Add(new MapKeyPress() { KeyCode = "TAB", Function = "TTSNextAudioSnippet" });
        }

        /// <summary>
        /// Resolved on every access through the service locator; CartCount relies on its
        /// null-conditional use in case no service is available.
        /// </summary>
        private static Rental.Model.ShoppingCart.IRentalShoppingCartService RentalShoppingCartService => ServiceLocator.Instance.GetService<Brarito.Rental.Model.ShoppingCart.IRentalShoppingCartService>();
	}
}
