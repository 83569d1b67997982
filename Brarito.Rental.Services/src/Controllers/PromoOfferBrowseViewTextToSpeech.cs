/*
 * Builds the spoken, keyboard-driven script for the promotional offer browse screen as a speech
 * control made of named speech parts. Each part has a Refresh callback that clears it and rebuilds
 * its texts, key mappings and jump rules from the state at that moment. Callbacks read the view
 * model through the supplied function and the cart and promo state through the service locator and
 * session singleton, so spoken counts follow live state. Parts route to each other by name,
 * through regular-expression rules or keys mapped to TTSSkipToSpeechPart. The cart check leads to
 * the cart summary or the menu; the menu, info and title listing then link back and forth, with
 * Enter for checkout.
 */
using System;
using System.Linq;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Rental.Model.Browse;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Session;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.UI.Models;
using Brarito.Core;
using Brarito.Rental.Services.Session;
using SpeechPart = Brarito.KioskEngine.Environment.TextToSpeech.SpeechPart;

namespace Brarito.Rental.Services.Controllers
{
    public class PromoOfferBrowseViewTextToSpeech
    {
        /// <summary>
        /// Reads the browse state from the session singleton on every access rather than caching
        /// it.
        /// </summary>
        private static IBrowseState BrowseState
        {
            get
            {
                return Session.Session.Instance.BrowseState;
            }
        }

        /// <summary>
        /// Part names shared by the Name of each speech part and the Success/Failure targets of the
        /// jump rules. The MapKeyPress Value strings below are written as literals
        /// ("AvailableTitles", "MainMenu", "GeneralInfo"), so renaming a constant here also
        /// requires changing those literals, or the skips will no longer find their part.
        /// </summary>
        private class TTSConstants
        {
            public const string CheckForCartFull = "CheckForCartFull";
            public const string CartIsFull = "CartIsFull";
            public const string CheckForItemsInCart = "CheckForItemsInCart";
            public const string ListCartItems = "ListCartItems";
            public const string MainMenu = "MainMenu";
            public const string GeneralInfo = "GeneralInfo";
            public const string AvailableTitles = "AvailableTitles";
            public const string FilterItems = "FilterItems";
            public const string GotoAlphaCharacter = "GotoAlphaCharacter";
            public const string PostAlphaSelectionPause = "PostAlphaSelectionPause";
            public const string AlphaSelectionEmpty = "AlphaSelectionEmpty";
            public const string GotoSpeechPartAvailableTitles = "GotoSpeechPartAvailableTitles";
        }

        #region Speech Control specific helper methods
        /// <summary>
        /// The function is stored in every Refresh closure and called again on each refresh, so a
        /// part speaks about whichever view model the function returns at that moment, and stays
        /// silent if it returns null. The parts are added in this order with Sequence values 2, 3,
        /// 4, 5, 6 and 13.
        /// </summary>
        public static ISpeechControl GetSpeechControl(Func<PromoOfferBrowseViewModel> getBrowseViewModelFunction)
        {
            var speechControl = new global::Brarito.KioskEngine.Environment.TextToSpeech.SpeechControl();
            speechControl.Name = "tts_promo_offer_browse_view";

            // The cart check takes no view model because it speaks nothing; it only decides
            // whether to go to the cart summary or straight to the main menu.
            AddSpeechPartCheckForItemsInCart(speechControl);

            AddSpeechPartListCartItems(speechControl, getBrowseViewModelFunction);
            AddSpeechPartGeneralInfo(speechControl, getBrowseViewModelFunction);
            AddSpeechPartAvailableTitles(speechControl, getBrowseViewModelFunction);
            AddSpeechPartMainMenu(speechControl, getBrowseViewModelFunction);
            AddSpeechPartGotoAvailableTitles(speechControl, getBrowseViewModelFunction);

            // Gives every added part a back-reference to its owning control; this runs after all
            // Add calls, so a part added later would not get the reference.
            speechControl.SpeechParts.ForEach(x => x.SpeechControl = speechControl);

            return speechControl;
        }
        #endregion

        #region Speech Log specific helper methods
        #region AddSpeechPartCheckForFullCart
        /// <summary>
        /// Sequence-0 part that speaks nothing and only jumps. Its Expression and Value are both
        /// "Jump", and Success and Failure name the same target, so the jump is unconditional. The
        /// target is the cart-full message when the current cart reports IsFull, and the
        /// items-in-cart check otherwise, including when the service or cart is null.
        /// </summary>
        private static void AddSpeechPartCheckForFullCart(ISpeechControl speechControl)
        {
            var speechPart = new SpeechPart
            {
                Sequence = 0,
                Name = TTSConstants.CheckForCartFull,
                StartPause = 250d,
            };

            speechPart.Refresh = () =>
            {
                speechPart.Clear();

                // Resolved inside Refresh, not at build time, so filling the cart between
                // refreshes changes the route.
                var success = (RentalShoppingCartService?.CurrentRentalShoppingCart?.IsFull ?? false)
                              ? TTSConstants.CartIsFull
                                : TTSConstants.CheckForItemsInCart;

                speechPart.RegularExpression = new RegularExpression
                {
                    Expression = "Jump",
                    Value =  "Jump",
                    Success = success,
                    Failure = success
                };
            };

            speechControl.SpeechParts.Add(speechPart);
        }
        #endregion
       
        #region AddSpeechPartCartIsFull
        /// <summary>
        /// Sequence-1 part that tells the listener the cart is full and maps Enter to checkout. If
        /// the view model function returns null, the part is left cleared, with no texts and no
        /// Enter mapping.
        /// </summary>
        private static void AddSpeechPartCartIsFull(ISpeechControl speechControl, Func<PromoOfferBrowseViewModel> getBrowseViewModelFunction)
        {
            var speechPart = new SpeechPart
            {
                Sequence = 1,
                Name = TTSConstants.CartIsFull,
                EndPause = 5000,
            };

            speechPart.Refresh = () =>
            {
                speechPart.Clear();

                var browseViewModel = getBrowseViewModelFunction.Invoke();

                if (browseViewModel != null)
                {
                    AddCheckOutEvent(speechPart, browseViewModel);

                    speechPart.Texts.Add(new TextPart
                    {
                        Text = "Your cart is full, you are unable to add more titles at this time unless you remove some from checkout."
                    });

                    speechPart.Texts.Add(new TextPart
                    {
                        Text = "Press Enter to Checkout."
                    });
                }
            };

            speechControl.SpeechParts.Add(speechPart);
        }
        #endregion

        #region AddSpeechPartCheckForItemsInCart
        /// <summary>
        /// Sequence-2 router with no texts. Success and Failure are the same name, so whichever way
        /// the rule evaluates, the listener goes to the same part. An empty cart goes to MainMenu;
        /// one with items goes to ListCartItems. A null service or null cart counts as zero items,
        /// so it also goes to MainMenu. For example, a count of 2 routes to ListCartItems.
        /// </summary>
        private static void AddSpeechPartCheckForItemsInCart(ISpeechControl speechControl)
        {
            var speechPart = new SpeechPart
            {
                Sequence = 2,
                Name = TTSConstants.CheckForItemsInCart,
            };

            speechPart.Refresh = () =>
            {
                // The target is computed before Clear; Clear only resets the part, so this order
                // does not affect the result.
                var success = ((RentalShoppingCartService?.CurrentRentalShoppingCart?.Count ?? 0) == 0)
                              ? (string)TTSConstants.MainMenu
                              : (string)TTSConstants.ListCartItems;

                speechPart.Clear();

                speechPart.RegularExpression = new RegularExpression
                {
                    Success = success,
                    Failure = success
                };
            };

            speechControl.SpeechParts.Add(speechPart);
        }
        #endregion
        
        #region AddSpeechPartListCartItems
        /// <summary>
        /// Cart summary, reached from the router when the cart has at least one item. Tab moves to
        /// the next audio snippet, Cancel skips to the title listing, and Enter continues to
        /// checkout.
        /// </summary>
        private static void AddSpeechPartListCartItems(ISpeechControl speechControl, Func<PromoOfferBrowseViewModel> getBrowseViewModelFunction)
        {
            var speechPart = new SpeechPart
            {
                Sequence = 3,
                Name = TTSConstants.ListCartItems,
                StartPause = 500d,
            };

            speechPart.Refresh = () =>
            {
                speechPart.Clear();

                var browseViewModel = getBrowseViewModelFunction.Invoke();

                if (browseViewModel != null)
                {
                    AddNextAudioSnippetEvent(speechPart);

                    speechPart.Events.Add(
                        new MapKeyPress
                        {
                            KeyCode = "CANCEL",
                            Function = "TTSSkipToSpeechPart",
                            Value = "AvailableTitles"
                        }
                    );

                    AddCheckOutEvent(speechPart, browseViewModel);

                    // A null service or cart is spoken as 0. GetCartTitlePlurality looks up the
                    // cart again on its own, so both reads come from the same service locator call
                    // pattern.
                    var value = RentalShoppingCartService?.CurrentRentalShoppingCart?.Count ?? 0;

                    // Example: a count of 1 gives "You have 1 Title in your cart."; 3 gives "3
                    // Titles". Any count other than exactly 1 uses the plural.
                    speechPart.Texts.Add(new TextPart
                    {
                        Text = $"You have {value} {GetCartTitlePlurality()} in your cart."
                    });

                    // PromoOfferState is read from the session with plain member access here, not
                    // through the null-conditional PromoOfferState property used elsewhere.
                    if (Session.Session.Instance.PromoOfferState.SelectedProduct != null)
                    {
                        // If selected value is not null, that means they have selected an item "active promo" to be added to cart
                        // they are required to checkout to complete the promo, so we indicate this to the user, and give them 
                        // the option to go back
                        speechPart.Texts.Add(new TextPart
                        {
                            Text = "Press Enter to Checkout."
                        });
                    }
                }
            };

            speechControl.SpeechParts.Add(speechPart);
        }
        #endregion

        #region AddSpeechPartGeneralInfo
        /// <summary>
        /// Describes the screen: the view model's header text, then the total number of browse
        /// items and the page size. Cancel skips back to MainMenu and Enter goes to checkout.
        /// </summary>
        private static void AddSpeechPartGeneralInfo(ISpeechControl speechControl, Func<PromoOfferBrowseViewModel> getBrowseViewModelFunction)
        {
            var speechPart = new SpeechPart
            {
                Sequence = 4,
                Name = TTSConstants.GeneralInfo,
                StartPause = 500d,
            };

            speechPart.Refresh = () =>
            {
                speechPart.Clear();

                var browseViewModel = getBrowseViewModelFunction.Invoke();

                if (browseViewModel != null)
                {
                    AddNextAudioSnippetEvent(speechPart);

                    speechPart.Events.Add(
                        new MapKeyPress
                        {
                            KeyCode = "CANCEL",
                            Function = "TTSSkipToSpeechPart",
                            Value = "MainMenu"
                        }
                    );

                    AddCheckOutEvent(speechPart, browseViewModel);

                    speechPart.Texts.Add(new TextPart
                    {
                        Text = browseViewModel.HeaderText
                    });

                    // Each missing link in the chain (control model, item list) is spoken as 0,
                    // for example "a total of 0 titles available with up to 0 titles per screen".
                    speechPart.Texts.Add(new TextPart
                    {
                        Text = $"There are a total of {browseViewModel?.BrowseProductControlModel?.BrowseItems?.Count ?? 0} titles available with up to {browseViewModel?.BrowseProductControlModel?.ItemsPerPage ?? 0} titles per screen."
                    });

                    speechPart.Texts.Add(new TextPart
                    {
                        Text = "Press cancel to go back to list of options."
                    });
                }
            };

            speechControl.SpeechParts.Add(speechPart);
        }
        #endregion

        #region AddSpeechPartAvailableTitles
        /// <summary>
        /// Main listing for the current page. It is set to loop and re-runs Refresh, so the page,
        /// the item count and the per-title keys reflect whatever page is showing. Minus and plus
        /// page through results, digit keys select titles, and "PLUS" followed by a digit adds a
        /// title.
        /// </summary>
        private static void AddSpeechPartAvailableTitles(ISpeechControl speechControl, Func<PromoOfferBrowseViewModel> getBrowseViewModelFunction)
        {
            var speechPart = new SpeechPart
            {
                Sequence = 5,
                Name = TTSConstants.AvailableTitles,
                StartPause = 2500d,
                EndPause = 250d,
                Loop = true,
            };

            speechPart.Refresh = () =>
            {
                speechPart.Clear();

                var browseViewModel = getBrowseViewModelFunction.Invoke();

                if (browseViewModel != null)
                {
                    AddNextAudioSnippetEvent(speechPart);

                    speechPart.Events.Add(
                        new MapKeyPress
                        {
                            KeyCode = "CANCEL",
                            Function = "TTSSkipToSpeechPart",
                            Value = "MainMenu"
                        }
                    );

                    AddCheckOutEvent(speechPart, browseViewModel);

                    #region Page Up/Down
                    // Minus moves back one page only when the page number is above 1, so page 1 is
                    // never left for page 0. InvalidateRequerySuggested makes WPF re-evaluate
                    // CanExecute on bound commands after the page changes.
                    speechPart.Events.Add(
                        new MapKeyPressToAction
                        {
                            KeyCode = "MINUS",
                            Function = "TTSRepeatSpeechPart",
                            Action = () =>
                            {
                                if ((browseViewModel?.BrowseProductControlModel != null) && browseViewModel.BrowseProductControlModel.PageNumber > 1)
                                {
                                    browseViewModel.BrowseProductControlModel.SetPageNumber(browseViewModel.BrowseProductControlModel.PageNumber - 1, PageChangeSource.Command);
                                    System.Windows.Input.CommandManager.InvalidateRequerySuggested();
                                }
                            }
                        }
                    );

                    // Plus moves forward only while the page number is below TotalPages. Example:
                    // on page 3 of 3 nothing happens; on page 2 of 3 it moves to page 3.
                    speechPart.Events.Add(
                        new MapKeyPressToAction
                        {
                            KeyCode = "PLUS",
                            Function = "TTSRepeatSpeechPart",
                            Action = () =>
                            {
                                if ((browseViewModel?.BrowseProductControlModel != null) && browseViewModel.BrowseProductControlModel.PageNumber < browseViewModel.BrowseProductControlModel.TotalPages)
                                {
                                    browseViewModel.BrowseProductControlModel.SetPageNumber(browseViewModel.BrowseProductControlModel.PageNumber + 1, PageChangeSource.Command);
                                    System.Windows.Input.CommandManager.InvalidateRequerySuggested();
                                }
                            }
                        }
                    );

                    // Counts only the shown items that are DisplayProductModel instances. This
                    // spoken count can differ from the number of digit keys below, which are
                    // created for items whose Data is an ITitleProduct.
                    int displayProductModelBrowseItems = PromoOfferState?.TTSBrowseItemModelsShown?.Count(x => (x is DisplayProductModel)) ?? 0;

                    speechPart.Texts.Add(new TextPart
                    {
                        Text = $"You are currently browsing on page {browseViewModel?.BrowseProductControlModel?.PageNumber ?? 0} of {browseViewModel?.BrowseProductControlModel?.TotalPages ?? 0} pages and there are {displayProductModelBrowseItems} titles on this screen."
                    });

                    // A null control model makes this lifted comparison false, so the minus hint
                    // is skipped rather than spoken with a 0 page.
                    if (browseViewModel?.BrowseProductControlModel?.PageNumber > 1)
                    {
                        speechPart.Texts.Add(new TextPart
                        {
                            Text = $"To hear the previous {browseViewModel?.BrowseProductControlModel?.ItemsPerPage ?? 0} titles, press the minus key."
                        });
                    }

                    #endregion

                    #region Filter & Add
                    // Digit keys come from the 1-based position in TTSBrowseItemModelsShown. Items
                    // that are not ITitleProduct still take up a position. For example, [title,
                    // promo tile, title] gives keys "1" and "3", with no key "2".
                    if (PromoOfferState?.TTSBrowseItemModelsShown != null)
                    {
                        foreach (var eachTTSBrowseItemModel in PromoOfferState.TTSBrowseItemModelsShown)
                        {
                            var product = (eachTTSBrowseItemModel?.Data as ITitleProduct);

                            if (product != null)
                            {
                                // IndexOf returns the first equal entry, so the key is the
                                // position of that first occurrence.
                                var eachTTSBrowseItemModelKeyCode = (PromoOfferState.TTSBrowseItemModelsShown.IndexOf(eachTTSBrowseItemModel) + 1).ToString();

                                // The lambda captures the foreach variable, which is scoped to
                                // each iteration in C# 5 and later, so each key selects its own
                                // item. It also captures browseViewModel as it was at refresh
                                // time.
                                speechPart.Events.Add(
                                    new MapKeyPressToAction
                                    {
                                        KeyCode = eachTTSBrowseItemModelKeyCode,
                                        // ACTION: Select title
                                        // NOTE: Do not use the IBrowseItemModel Command objects, let them remain un typed (ICommand/Command<T>) as we have
                                        //       seen some issues with how they internally attempt to determine equality.
                                        Action = () =>
                                        {
                                            browseViewModel.BrowseProductControlModel.ProcessBrowseItemModelSelected(eachTTSBrowseItemModel, null);
                                        }
                                    }
                                );

                                speechPart.Texts.Add(new TextPart
                                {
                                    Text = $"For {product.ProductName}, Press {eachTTSBrowseItemModelKeyCode} to add to cart."
                                });

                                // The add key is registered only for items whose CanAdd is true at
                                // refresh time. The spoken "Press N to add" line is added whether
                                // or not CanAdd is true.
                                if (eachTTSBrowseItemModel.CanAdd)
                                {
                                    // The key code joins "PLUS" and the digit, for example "PLUS2"
                                    // for the second shown item. The Text is presumably spoken
                                    // after the action runs.
                                    speechPart.Events.Add(
                                        new MapKeyPressToAction
                                        {
                                            KeyCode = $"PLUS{eachTTSBrowseItemModelKeyCode}",
                                            Text = $"you added {product.ProductName} to your cart.",
                                            // ACTION: Add By title
                                            // NOTE: Do not use the IBrowseItemModel Command objects, let them remain un typed (ICommand/Command<T>) as we have
                                            //       seen some issues with how they internally attempt to determine equality.
                                            Action = () =>
                                            {
                                                browseViewModel.BrowseProductControlModel.ProcessAddBrowseItemModel(eachTTSBrowseItemModel, null);
                                                System.Windows.Input.CommandManager.InvalidateRequerySuggested();
                                            }
                                        }
                                    );
                                }
                            }
                        }
                    }
                    #endregion

                    // Lifted nullable comparison: if either value is null the result is false, so
                    // the plus hint is spoken only when a known page is below a known total.
                    // Example: page 1 of 4 speaks the hint; page 4 of 4 does not.
                    if (browseViewModel?.BrowseProductControlModel?.PageNumber < browseViewModel?.BrowseProductControlModel?.TotalPages)
                    {
                        speechPart.Texts.Add(new TextPart
                        {
                            Text = $"To hear {browseViewModel?.BrowseProductControlModel?.ItemsPerPage ?? 0} more titles, press the plus key."
                        });
                    }

                    if (Session.Session.Instance.PromoOfferState.SelectedProduct != null)
                    {
                        // If selected value is not null, that means they have selected an item "active promo" to be added to cart
                        // they are required to checkout to complete the promo, so we indicate this to the user, and give them 
                        // the option to go back
                        speechPart.Texts.Add(new TextPart
                        {
                            Text = "Press Enter to Checkout."
                        });
                    }

                    speechPart.Texts.Add(new TextPart
                    {
                        Text = "Press cancel to go back to list of options."
                    });
                }
            };

            speechControl.SpeechParts.Add(speechPart);
        }
        #endregion

        #region AddSpeechPartMainMenu
        /// <summary>
        /// Looping menu part. Key 1 skips to GeneralInfo, Cancel runs the view model's cancel
        /// command to leave the offer, and Enter goes to checkout. Nothing is added when the view
        /// model is null.
        /// </summary>
        private static void AddSpeechPartMainMenu(ISpeechControl speechControl, Func<PromoOfferBrowseViewModel> getBrowseViewModelFunction)
        {
            var speechPart = new SpeechPart
            {
                Sequence = 6,
                Name = TTSConstants.MainMenu,
                Loop = true,
                StartPause = 500d,
                EndPause = 5000d
            };

            speechPart.Refresh = () =>
                {
                    speechPart.Clear();

                    var browseViewModel = getBrowseViewModelFunction.Invoke();

                    if (browseViewModel != null)
                    {
                        AddNextAudioSnippetEvent(speechPart);

                        speechPart.Events.Add(
                             new MapKeyPress
                                {
                                    KeyCode = @"1",
                                    Function = "TTSSkipToSpeechPart",
                                    Value = "GeneralInfo"
                                }
                            );

                        speechPart.Events.Add(
                             new MapKeyPressToAction
                                {
                                    KeyCode = @"CANCEL",
                                    // ACTION: Cancel the offer
                                    // NOTE: Do not use the IBrowseItemModel Command objects, let them remain un typed (ICommand/Command<T>) as we have
                                    //       seen some issues with how they internally attempt to determine equality.
                                    Action = () =>
                                    {
                                        // Unlike AddCheckOutEvent, there is no null-conditional
                                        // here on browseViewModel or on the command. The enclosing
                                        // null check covers the view model only as it was at
                                        // refresh time.
                                        browseViewModel.CancelButtonCommand.Execute(null);
                                    }
                                }
                            );

                        AddCheckOutEvent(speechPart, browseViewModel);

                        speechPart.Texts.Add(new TextPart
                        {
                            Text = "To browse all available products, press 1."
                        });

                        speechPart.Texts.Add(new TextPart
                        {
                            Text = "To Skip this offer and continue with your current cart, press cancel."
                        });
                    }
                };

            speechControl.SpeechParts.Add(speechPart);
        }
        #endregion

        #region AddSpeechPartGotoAvailableTitles
        /// <summary>
        /// Sequence-13 part that speaks nothing and always jumps to AvailableTitles, because
        /// Success and Failure name the same part. Loop is false, so it runs once per visit.
        /// </summary>
        private static void AddSpeechPartGotoAvailableTitles(ISpeechControl speechControl, Func<PromoOfferBrowseViewModel> getBrowseViewModelFunction)
        {
            var speechPart = new SpeechPart
            {
                Sequence = 13,
                Name = TTSConstants.GotoSpeechPartAvailableTitles,
                Loop = false,
                StartPause = 250d,
                EndPause = 250d
            };

            speechPart.Refresh = () =>
            {
                speechPart.Clear();

                    speechPart.RegularExpression = new RegularExpression
                    {
                        Success = TTSConstants.AvailableTitles,
                        Failure = TTSConstants.AvailableTitles
                    };
            };

            speechControl.SpeechParts.Add(speechPart);
        }
        #endregion
        #endregion

        #region Speech Control Parts helper methods
        /// <summary>
        /// Maps Enter to the view model's continue command. The view model is the one captured when
        /// the calling part last refreshed, so a newer view model is used only after the next
        /// refresh. The null-conditional skips the call when that view model is null.
        /// </summary>
        private static void AddCheckOutEvent(global::Brarito.KioskEngine.ComponentModel.TextToSpeech.ISpeechPart speechPart, PromoOfferBrowseViewModel browseViewModel)
        {
            speechPart.Events.Add(
                new MapKeyPressToAction
                {
                    KeyCode = "ENTER",
                    // ACTION: Continue to checkout
                    // NOTE: Do not use the IBrowseItemModel Command objects, let them remain un typed (ICommand/Command<T>) as we have
                    //       seen some issues with how they internally attempt to determine equality.
                    Action = () =>
                    {
                        browseViewModel?.ContinueButtonCommand.Execute(null);
                    }
                }
            );
        }
        #endregion

        #region Speech Control Helper Methods
        /// <summary>
        /// Maps Tab to TTSNextAudioSnippet with no Value, letting the listener skip ahead within a
        /// part. It is added to every part that speaks texts.
        /// </summary>
        private static void AddNextAudioSnippetEvent(global::Brarito.KioskEngine.ComponentModel.TextToSpeech.ISpeechPart speechPart)
        {
            speechPart.Events.Add(
                new MapKeyPress
                {
                    KeyCode = "TAB",
                    Function = "TTSNextAudioSnippet",
                }
            );
        }

        /// <summary>
        /// Returns the singular only when the count is exactly 1. A zero count, a null cart or a
        /// null service all compare unequal to 1 and give "Titles".
        /// </summary>
        private static string GetCartTitlePlurality()
        {
            if (RentalShoppingCartService?.CurrentRentalShoppingCart?.Count == 1)
            {
                return "Title";
            }

            return "Titles";
        }

        /// <summary>
        /// Resolved from the service locator on every access; callers use null-conditional access,
        /// so a missing registration is handled as an empty cart.
        /// </summary>
        private static IRentalShoppingCartService RentalShoppingCartService
        {
            get
            {
                return ServiceLocator.Instance.GetService<IRentalShoppingCartService>();
            }
        }

        /// <summary>
        /// Read from the session singleton on each access, so it always reflects the current promo
        /// state rather than a value captured when the control was built.
        /// </summary>
        private static IPromoOfferState PromoOfferState
        {
            get
            {
                return Session.Session.Instance.PromoOfferState;
            }
        }
        #endregion
    }
}
