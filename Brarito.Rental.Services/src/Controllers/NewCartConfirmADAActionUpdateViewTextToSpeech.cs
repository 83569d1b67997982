/*
 * Builds the text-to-speech control for the cart confirmation screen's update step. The control
 * has a single looping speech part, and its Refresh action rebuilds the part's content from the
 * view model returned by the supplied function. Each refresh binds TAB to the next snippet and
 * ENTER to the view model's OK command. It also binds a digit key to each item whose offer button
 * is visible. It then queues spoken text that reads the bag size and each item by position. The
 * bag size comes from the shopping cart service, looked up at the time of reading, not from the
 * view model.
 */
using System;

using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Rental.Model.KioskClientService;
using Brarito.Rental.Model.Kiosk;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.Services.Controllers
{
    public class NewCartConfirmADAActionUpdateViewTextToSpeech
    {
        #region Private TTSConstants class

        private class TTSConstants
        {
            public const string ListCartItems = "ListCartItems";
        }

        #endregion

        #region Public Static Functions

        /// <summary>
        /// The view model is fetched through the function on every refresh rather than once here,
        /// so each refresh speaks the screen's current state. If the function returns null, the
        /// part stays empty after it is cleared.
        /// </summary>
        public static ISpeechControl GetSpeechControl(Func<NewCartConfirmADAActionUpdateViewModel> getBrowseViewModelFunction)
        {
            ISpeechControl speechControl = new SpeechControl();

            speechControl.Name = string.Format("tts_{0}", "new_cart_confirm_ada_action_update_view");

            AddSpeechPartListCartItems(speechControl, getBrowseViewModelFunction);

            // Sets each part's back-reference to this control after all parts have been added, so
            // no part is missed.
            speechControl.SpeechParts.ForEach(x => x.SpeechControl = speechControl);

            return speechControl;
        }

        #region Private Properties

        /// <summary>
        /// Returns 0 when the service or its current cart is missing, so the spoken count does not
        /// fail on a null cart.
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

        #endregion

        #endregion

        #region Private Functions

        private static void AddSpeechPartListCartItems(ISpeechControl speechControl, Func<NewCartConfirmADAActionUpdateViewModel> getShoppingCartViewModelFunction)
        {
            ISpeechPart speechPartListCartItems = new SpeechPart()
            {
                Sequence = 2,
                Name = TTSConstants.ListCartItems,
                Loop = true,
                StartPause = 1000,
                EndPause = 5000,
            };

            // Clearing first means each run rebuilds the events and texts from scratch instead of
            // appending to those of the previous run.
            speechPartListCartItems.Refresh = new Action(() =>
            {
                speechPartListCartItems.Clear();

                NewCartConfirmADAActionUpdateViewModel viewModel = getShoppingCartViewModelFunction.Invoke();

                if (viewModel != null)
                {
                    // Add TAB event to move to next speech part
                    AddNextAudioSnippetEvent(speechPartListCartItems);

                    speechPartListCartItems.Events.Add(new MapKeyPressToAction()
                    {
                        KeyCode = "ENTER",
                        Action = () => { viewModel.OkButtonCommand.Execute(null); }
                    });

                    // Digit keys follow each item's 1-based position in the full list, and items
                    // that get no binding still count. For example, with item A (offer button not
                    // visible) and item B (visible), B is bound to key 2 and A gets no key.
                    int itemNumber = 1;
                    foreach (DisplayCheckoutProductModel displayProductModel in viewModel.DisplayProductModels)
                    {
                        if (displayProductModel.OfferActionModel != null &&
                            displayProductModel.OfferActionModel.ButtonVisibility == System.Windows.Visibility.Visible)
                        {
                            // Each foreach iteration has its own displayProductModel variable, so
                            // every lambda runs the button command of the item it was made for.
                            speechPartListCartItems.Events.Add(new MapKeyPressToAction()
                            {
                                KeyCode = $"{itemNumber}",
                                Function = "TTSRepeatSpeechPart",
                                Action = () => { displayProductModel.OfferActionModel.ButtonCommand.Execute(null); }
                            });
                        }
                        itemNumber += 1;
                    }

                    speechPartListCartItems.Texts.Add(new TextPart() { Text = "Update your bag" });
                    // A null format argument prints as an empty string, so a count of 1 reads
                    // "Your bag has 1 title." and a count of 3 reads "Your bag has 3 titles."
                    speechPartListCartItems.Texts.Add(new TextPart() { Text = string.Format("Your bag has {0} title{1}.", CartCount, (CartCount != 1) ? "s" : null) });

                    // Counts positions the same way as the key-binding loop above, so the number
                    // spoken in "press N" matches the digit key bound for that item.
                    int checkoutProductModelIndex = 0;
                    foreach (DisplayCheckoutProductModel displayProductModel in viewModel.DisplayProductModels)
                    {
                        checkoutProductModelIndex += 1;
                        // An item with a null OfferActionModel has no key bound, so it is read as
                        // not qualifying.
                        if (displayProductModel.OfferActionModel == null ||
                            displayProductModel.OfferActionModel.ButtonVisibility != System.Windows.Visibility.Visible)
                        {
                            // this item should not be looked at or acted upon.
                            speechPartListCartItems.Texts.Add(new TextPart() { Text = "title " + displayProductModel.Name + " does not qualify for the discount." });
                        }
                        else
                        {
                            speechPartListCartItems.Texts.Add(new TextPart()
                            {
                                Text = string.Format("title {0}, {1}, to {2}, press {3}.",
                                displayProductModel.Name,
                                displayProductModel.OfferActionModel.TextLine1,
                                displayProductModel.OfferActionModel.ButtonText,
                                checkoutProductModelIndex)
                            });
                        }
                    }

                    speechPartListCartItems.Texts.Add(new TextPart() { Text = "To go back to the previous screen, press the ENTER key." });
                }
            });
            speechControl.SpeechParts.Add(speechPartListCartItems);
        }

        /// <summary>
        /// TAB carries only a named function and no action, unlike the ENTER and digit bindings.
        /// </summary>
        private static void AddNextAudioSnippetEvent(ISpeechPart speechPart)
        {
            speechPart.Events.Add(new MapKeyPress()
            {
                KeyCode = "TAB",
                Function = "TTSNextAudioSnippet",
            });
        }

        #region Properties

        /// <summary>
        /// Looked up again on every access rather than cached; CartCount reads it twice per call.
        /// </summary>
        private static IRentalShoppingCartService RentalShoppingCartService
        {
            get
            {
                return ServiceLocator.Instance.GetService<IRentalShoppingCartService>();
            }
        }

        #endregion

        #endregion
    }
}
