/*
 * Builds the spoken, keyboard-driven script for the shopping cart update screen as one speech
 * control holding three speech parts with sequences 0, 1 and 2. The first part chooses which named
 * part plays next from the live cart count, and the other two speak either the empty-cart message
 * or the cart listing. Each part's Refresh lambda clears the part and rebuilds its texts and key
 * events. The data comes from the cart service and from the view model returned by the supplied
 * function, so content reflects the state when Refresh runs.
 */
using System;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.UI.Models;
using Brarito.Core;
using Brarito.Rental.UI.Properties;

namespace Brarito.Rental.Services.Controllers
{
    public class ShoppingCartUpdateADAViewTextToSpeech
    {
        private class TTSConstants
        {
            /// <summary>
            /// These strings serve both as part names and as jump targets, so a target must equal
            /// the Name of a part added to the same control.
            /// </summary>
            public const string CheckForCartEmpty = "CheckForCartEmpty";
            public const string CartIsEmpty = "CartIsEmpty";
            public const string ListCartItems = "ListCartItems";
        }

        public static ISpeechControl GetSpeechControl(Func<ShoppingCartUpdateADAViewModel> getBrowseViewModelFunction)
        {
            ISpeechControl speechControl = new SpeechControl
            {
                Name = "tts_shopping_cart_update_ada_view"
            };

            AddSpeechPartCheckForCartEmpty(speechControl);
            AddSpeechPartCartIsEmpty(speechControl, getBrowseViewModelFunction);
            AddSpeechPartListCartItems(speechControl, getBrowseViewModelFunction);

            // Runs after all three parts are added, so each part gets the back-reference to its
            // owning control.
            speechControl.SpeechParts.ForEach(x => x.SpeechControl = speechControl);

            return speechControl;
        }

        private static void AddSpeechPartCheckForCartEmpty(ISpeechControl speechControl)
        {
            ISpeechPart speechPart = new SpeechPart { Sequence = 0, Name = TTSConstants.CheckForCartEmpty, StartPause = 250 };

            speechPart.Refresh = () =>
            {
                speechPart.Clear();

                // Both Success and Failure name the same part, so the match outcome does not
                // matter and only the count decides: 0 selects CartIsEmpty, while 2 selects
                // ListCartItems.
                string successOrFailure = (CartCount == 0) ? TTSConstants.CartIsEmpty : TTSConstants.ListCartItems;

                speechPart.RegularExpression = new RegularExpression
                {
                    Expression = "Jump",
                    Value = "Jump",
                    Success = successOrFailure,
                    Failure = successOrFailure
                };
            };
            speechControl.SpeechParts.Add(speechPart);
        }

        /// <summary>
        /// Read afresh on every access, and 0 when the service or its current cart is null, so a
        /// missing cart is spoken as empty.
        /// </summary>
        private static int CartCount
        {
            get
            {
                int count = 0;
                if (RentalShoppingCartService?.CurrentRentalShoppingCart != null)
                {
                    count = RentalShoppingCartService.CurrentRentalShoppingCart.Count;
                }

                return count;
            }
        }

        private static void AddSpeechPartCartIsEmpty(ISpeechControl speechControl, Func<ShoppingCartUpdateADAViewModel> getShoppingCartViewModelFunction)
        {
            ISpeechPart speechPart = new SpeechPart { Sequence = 1, Name = TTSConstants.CartIsEmpty, Loop = true, StartPause = 1000, EndPause = 5000 };

            speechPart.Refresh = () =>
            {
                speechPart.Clear();

                // The view model is fetched at refresh rather than captured at build time, and a
                // null result leaves the part cleared with no texts or key events.
                ShoppingCartUpdateADAViewModel viewModel = getShoppingCartViewModelFunction();
                if (viewModel != null)
                {
                    speechPart.Events.Add(new MapKeyPressToAction { KeyCode = "ENTER", Action = () => viewModel.ProcessOkButtonPress() });
                    // The same ENTER and 3 mappings are repeated in the listing part, so both
                    // branches offer identical navigation.
                    speechPart.Events.Add(new MapKeyPressToAction { KeyCode = "3", Action = () => viewModel.ProcessAddMovieButtonPress() });

                    speechPart.Texts.Add(new TextPart { Text = "Your Cart is Empty." });
                    speechPart.Texts.Add(new TextPart { Text = "To go back to the previous screen, Press the ENTER key." });
                    speechPart.Texts.Add(new TextPart { Text = "To add a movie, press 3." });
                }
            };
            speechControl.SpeechParts.Add(speechPart);
        }

        private static void AddSpeechPartListCartItems(ISpeechControl speechControl, Func<ShoppingCartUpdateADAViewModel> getShoppingCartViewModelFunction)
        {
            ISpeechPart speechPart = new SpeechPart { Sequence = 2, Name = TTSConstants.ListCartItems, Loop = true, StartPause = 1000, EndPause = 5000 };

            speechPart.Refresh = () =>
            {
                speechPart.Clear();

                ShoppingCartUpdateADAViewModel viewModel = getShoppingCartViewModelFunction();
                if (viewModel != null)
                {
                    // Only the listing part gets TAB, letting the user skip ahead through the
                    // item-by-item texts.
                    AddNextAudioSnippetEvent(speechPart);

                    speechPart.Events.Add(new MapKeyPressToAction { KeyCode = "ENTER", Action = () => viewModel.ProcessOkButtonPress() });
                    speechPart.Events.Add(new MapKeyPressToAction { KeyCode = "3", Action = () => viewModel.ProcessAddMovieButtonPress() });

                    speechPart.Texts.Add(new TextPart { Text = Resources.this_is_your_chance });
                    // A null interpolation renders as nothing, so a count of 1 gives "1 title" and
                    // 2 gives "2 titles".
                    speechPart.Texts.Add(new TextPart { Text = $"Your cart has {CartCount} title{(CartCount != 1 ? "s" : null)}." });

                    // Each listed title is read with the cart item it shows, so a cart item whose
                    // product was not found (and is not listed) is left out.
                    int index = 0;
                    // index is incremented before use, so the first listed title is spoken as
                    // number 1 and bound to CLEAR1.
                    foreach (DisplayProductModel displayModel in viewModel.DisplayProductModels)
                    {
                        // Each display model's Data must be a cart title item, or the cast throws
                        // InvalidCastException and the refresh fails.
                        var rentalShoppingCartTitleItem = (IRentalShoppingCartTitleItem)displayModel.Data;
                        index++;

                        speechPart.Texts.Add(new TextPart { Text = $"To remove the { rentalShoppingCartTitleItem.Action } title {displayModel.Name} from your cart, press clear and number { index }." });
                        // The foreach variable is scoped per iteration, so each CLEAR key removes
                        // its own title rather than the last one listed.
                        speechPart.Events.Add(new MapKeyPressToAction { KeyCode = $"CLEAR{index}", Action = () => viewModel.ProcessOnCancelBrowseItemModel(displayModel, null), Text = $"Removed {displayModel.Name}" });
                    }

                    speechPart.Texts.Add(new TextPart { Text = "To go back to the previous screen, press the ENTER key." });
                    speechPart.Texts.Add(new TextPart { Text = "To add a movie, press 3." });
                }
            };
            speechControl.SpeechParts.Add(speechPart);
        }

        private static void AddNextAudioSnippetEvent(ISpeechPart speechPart)
        {
            speechPart.Events.Add(new MapKeyPress { KeyCode = "TAB", Function = "TTSNextAudioSnippet" });
        }

        private static IRentalShoppingCartService RentalShoppingCartService
        {
            // Resolved through the service locator on every access, with no caching; CartCount
            // guards against a null result.
            get { return ServiceLocator.Instance.GetService<IRentalShoppingCartService>(); }
        }
    }
}
