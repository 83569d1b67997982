/*
 * Builds the spoken menu that guides a keypad user through the browse screen, as one named speech
 * control holding a set of named speech parts. Each part's Refresh lambda clears the part and
 * rebuilds its sentences and key mappings from the current BrowseViewModel, browse state and
 * shopping cart. Parts point at one another by name, through the TTSSkipToSpeechPart key function
 * or through the Success and Failure targets of a RegularExpression. The opening parts branch on
 * the cart: full cart, then items in cart, then the main menu. Letter selection passes through a
 * static message property that a key action writes and a later part reads.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.Environment.Messages;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Rental.Model.Browse;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Session;
using Brarito.Rental.Model.Settings;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.Services.Controllers
{
    /// <summary>
    /// Stateless static factory: every member is static, and GetSpeechControl is its only public
    /// entry point.
    /// </summary>
    public class BrowseViewTextToSpeech
    {
        /// <summary>
        /// Part names, which are also the targets used by key mappings and regex branches. A target
        /// string must match a part's Name exactly, so renaming a value here changes both sides at
        /// once.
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

        /// <summary>
        /// Creates the control, appends the parts in a fixed order and returns it. The delegate is
        /// not called here; each Refresh calls it again, so spoken text and key actions follow
        /// whatever view model it returns at that moment.
        /// </summary>
        public static ISpeechControl GetSpeechControl(Func<BrowseViewModel> getBrowseViewModelFunction)
        {
            ISpeechControl speechControl = new SpeechControl()
            {
                Name = "tts_browse_view"
            };

            // Each helper appends one part to speechControl.SpeechParts and sets that part's
            // Sequence explicitly. Reordering these calls changes list order but not the Sequence
            // values.
            AddSpeechPartCheckForFullCart(speechControl);
            AddSpeechPartCartIsFull(speechControl, getBrowseViewModelFunction);
            AddSpeechPartCheckForItemsInCart(speechControl);
            AddSpeechPartListCartItems(speechControl, getBrowseViewModelFunction);
            AddSpeechPartGeneralInfo(speechControl, getBrowseViewModelFunction);
            AddSpeechPartAvailableTitles(speechControl, getBrowseViewModelFunction);
            AddSpeechPartMainMenu(speechControl, getBrowseViewModelFunction);
            AddSpeechPartFilterSelection(speechControl, getBrowseViewModelFunction);
            AddSpeechPartGotoAlphaCharacter(speechControl, getBrowseViewModelFunction);
            AddSpeechPartPostAlphaSelectionPause(speechControl, getBrowseViewModelFunction);
            AddSpeechPartAlphaSelectionEmpty(speechControl, getBrowseViewModelFunction);
            AddSpeechPartGotoAvailableTitles(speechControl, getBrowseViewModelFunction);

            // This has to stay after every Add call, because ForEach only reaches parts already in
            // the list. A part added later would have no back reference to its control.
            speechControl.SpeechParts.ForEach(x => x.SpeechControl = speechControl);

            return speechControl;
        }

        /// <summary>
        /// Entry branch part. It speaks nothing and only picks the next part, based on whether the
        /// cart is full.
        /// </summary>
        private static void AddSpeechPartCheckForFullCart(ISpeechControl speechControl)
        {
            var speechPart = new SpeechPart()
            {
                Sequence = 0,
                Name = TTSConstants.CheckForCartFull,
                StartPause = 250
            };

            // Each time Refresh runs, the full flag is read again, so the branch reflects the cart
            // as it is now.
            speechPart.Refresh = () =>
            {
                speechPart.Clear();

                // If the service or cart is missing, `== true` sees null and the choice is
                // CheckForItemsInCart. The literals equal TTSConstants.CartIsFull and
                // TTSConstants.CheckForItemsInCart.
                var speechPartSuccess = RentalShoppingCartService?.CurrentRentalShoppingCart?.IsFull == true ? "CartIsFull" : "CheckForItemsInCart";

                // Success and Failure name the same part, so the result of the "Jump" match does
                // not change where speech goes next.
                speechPart.RegularExpression = new RegularExpression()
                {
                    Expression = "Jump",
                    Value = "Jump",
                    Success = speechPartSuccess,
                    Failure = speechPartSuccess
                };
            };

            speechControl.SpeechParts.Add(speechPart);
        }

        /// <summary>
        /// Spoken when the cart is full. ENTER goes to checkout and key 0 quits. The 5000 end pause
        /// gives the listener time to respond.
        /// </summary>
        private static void AddSpeechPartCartIsFull(ISpeechControl speechControl, Func<BrowseViewModel> getBrowseViewModelFunction)
        {
            var speechPart = new SpeechPart()
            {
                Sequence = 1,
                Name = TTSConstants.CartIsFull,
                EndPause = 5000
            };

            speechPart.Refresh = () =>
            {
                speechPart.Clear();

                var browseViewModel = getBrowseViewModelFunction();

                // If the delegate returns null, the part stays empty after Clear, with no text and
                // no keys. The other view-model-based parts do the same.
                if (browseViewModel != null)
                {
                    AddCheckOutEvent(speechPart, browseViewModel);

                    speechPart.Texts.Add(new TextPart() { Text = "Your cart is full, you are unable to add more titles at this time unless you remove some from checkout." });
                    speechPart.Texts.Add(new TextPart() { Text = "Press Enter to Checkout." });

                    AddStartOverOrHomeEventAndText(speechPart, browseViewModel);
                }
            };

            speechControl.SpeechParts.Add(speechPart);
        }

        /// <summary>
        /// Silent branch part: MainMenu when the cart is empty, ListCartItems when it holds
        /// anything.
        /// </summary>
        private static void AddSpeechPartCheckForItemsInCart(ISpeechControl speechControl)
        {
            var speechPart = new SpeechPart()
            {
                Sequence = 2,
                Name = TTSConstants.CheckForItemsInCart
            };

            speechPart.Refresh = () =>
            {
                // A missing service or cart counts as 0 items. For example, a cart with 2 items
                // goes to ListCartItems, and a null cart goes to MainMenu.
                var speechPartSuccess = (RentalShoppingCartService?.CurrentRentalShoppingCart?.Count ?? 0) == 0 ? "MainMenu" : "ListCartItems";

                speechPart.Clear();

                speechPart.RegularExpression = new RegularExpression()
                {
                    Success = speechPartSuccess,
                    Failure = speechPartSuccess
                };
            };

            speechControl.SpeechParts.Add(speechPart);
        }

        /// <summary>
        /// Reads out the cart size. TAB goes to the next snippet, CANCEL skips to the title list,
        /// ENTER checks out, and key 0 quits.
        /// </summary>
        private static void AddSpeechPartListCartItems(ISpeechControl speechControl, Func<BrowseViewModel> getBrowseViewModelFunction)
        {
            var speechPart = new SpeechPart()
            {
                Sequence = 3,
                Name = TTSConstants.ListCartItems,
                StartPause = 500
            };

            speechPart.Refresh = () =>
            {
                speechPart.Clear();

                var browseViewModel = getBrowseViewModelFunction();

                if (browseViewModel != null)
                {
                    AddNextAudioSnippetEvent(speechPart);

                    speechPart.Events.Add(new MapKeyPress()
                    {
                        KeyCode = "CANCEL",
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.AvailableTitles
                    });

                    AddCheckOutEvent(speechPart, browseViewModel);

                    // Together with GetCartTitlePlurality this gives "You have 1 Title in your
                    // cart." for one item and "You have 3 Titles in your cart." for three.
                    var cartItemsCount = RentalShoppingCartService?.CurrentRentalShoppingCart?.Count ?? 0;

                    speechPart.Texts.Add(new TextPart() { Text = $"You have {cartItemsCount} {GetCartTitlePlurality()} in your cart." });
                    speechPart.Texts.Add(new TextPart() { Text = "Press Enter to Checkout." });

                    AddStartOverOrHomeEventAndText(speechPart, browseViewModel);
                }
            };

            speechControl.SpeechParts.Add(speechPart);
        }

        /// <summary>
        /// Describes the current browse. It names the sort, any price range filter and the title
        /// and page counts. CANCEL returns to MainMenu.
        /// </summary>
        private static void AddSpeechPartGeneralInfo(ISpeechControl speechControl, Func<BrowseViewModel> getBrowseViewModelFunction)
        {
            var speechPart = new SpeechPart()
            {
                Sequence = 4,
                Name = TTSConstants.GeneralInfo,
                StartPause = 500
            };

            speechPart.Refresh = () =>
            {
                speechPart.Clear();

                var browseViewModel = getBrowseViewModelFunction();

                if (browseViewModel != null)
                {
                    AddNextAudioSnippetEvent(speechPart);

                    speechPart.Events.Add(new MapKeyPress()
                    {
                        KeyCode = "CANCEL",
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.MainMenu
                    });

                    AddCheckOutEvent(speechPart, browseViewModel);

                    // null prints as nothing in the interpolation, so outside Brarito plus mode
                    // the sentence reads "browsing  by Title".
                    var activatedBraritoPlus = BrowseFunctions.IsBraritoPlusBrowseMode ? "Brarito plus movies" : null;

                    // GetDisplayName turns the selected sort enum into the word spoken after "by".
                    // If BrowseState is null, the `?.` leaves that slot empty.
                    speechPart.Texts.Add(new TextPart() { Text = $"You are now browsing {activatedBraritoPlus} by {BrowseState?.BrowseSelectedSort.GetDisplayName()} " });

                    // The price sentence is only added when sorting by price and a range filter is
                    // set. For any other sort, an existing range filter is not spoken.
                    if (BrowseState.BrowseSelectedSort == BrowseSelectedSort.Price && BrowseState.BrowsePriceRangeFilter != null)
                    {
                        var priceRangeText = "filtered by items with prices";
                        var browsePriceRangeParameter = BrowseState.BrowsePriceRangeFilter;

                        // Three formats, each with two decimals. Low missing with high 10 gives
                        // "of $10.00 and under.". High missing with low 5 gives "of $5.00 plus.".
                        // Both set gives "between $5.00 and $10.00". This first branch reads
                        // PriceRangeHigh.Value, so it relies on a high bound whenever the low
                        // bound is null.
                        if (browsePriceRangeParameter.PriceRangeLow == null)
                        {
                            priceRangeText += " of $" + browsePriceRangeParameter.PriceRangeHigh.Value.ToString("0.00") + " and under.";
                        }
                        else if (browsePriceRangeParameter.PriceRangeHigh == null)
                        {
                            priceRangeText += " of $" + browsePriceRangeParameter.PriceRangeLow.Value.ToString("0.00") + " plus.";
                        }
                        else
                        {
                            priceRangeText += " between " + "$" + browsePriceRangeParameter.PriceRangeLow.Value.ToString("0.00");
                            priceRangeText += " and " + "$" + browsePriceRangeParameter.PriceRangeHigh.Value.ToString("0.00");
                        }

                        speechPart.Texts.Add(new TextPart() { Text = $"{priceRangeText}" });
                    }

                    // Any missing link in the chain speaks 0 for that count. The total counts
                    // BrowseItems, not only the titles on the current page.
                    speechPart.Texts.Add(new TextPart() { Text = $"There are a total of {browseViewModel?.BrowseProductControlModel?.BrowseItems?.Count ?? 0} titles available with up to {browseViewModel?.BrowseProductControlModel?.ItemsPerPage ?? 0} titles per screen." });
                    speechPart.Texts.Add(new TextPart() { Text = $"Press cancel to go back to list of options." });

                    AddStartOverOrHomeEventAndText(speechPart, browseViewModel);
                }
            };

            speechControl.SpeechParts.Add(speechPart);
        }

        /// <summary>
        /// Reads the titles on the current page. The part loops, and it maps digit keys to items,
        /// PLUS plus a digit to add-to-cart, and PLUS or MINUS alone to paging.
        /// </summary>
        private static void AddSpeechPartAvailableTitles(ISpeechControl speechControl, Func<BrowseViewModel> getBrowseViewModelFunction)
        {
            var speechPart = new SpeechPart()
            {
                Sequence = 5,
                Name = TTSConstants.AvailableTitles,
                StartPause = 2500,
                EndPause = 250,
                Loop = true
            };

            speechPart.Refresh = () =>
            {
                speechPart.Clear();

                var browseViewModel = getBrowseViewModelFunction();

                if (browseViewModel != null)
                {
                    AddNextAudioSnippetEvent(speechPart);

                    speechPart.Events.Add(new MapKeyPress()
                    {
                        KeyCode = "CANCEL",
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.MainMenu
                    });

                    AddCheckOutEvent(speechPart, browseViewModel);

                    // Within this Refresh, the MINUS and PLUS actions hold the view model fetched
                    // above. They act on that instance even if the delegate would later return
                    // another.
                    speechPart.Events.Add(new MapKeyPressToAction()
                    {
                        KeyCode = "MINUS",
                        Function = "TTSRepeatSpeechPart",
                        Action = () =>
                        {
                            // On page 1 the key does nothing. Otherwise, for example, page 3
                            // becomes page 2. InvalidateRequerySuggested makes WPF recheck the
                            // CanExecute state of commands after the page change.
                            if (browseViewModel?.BrowseProductControlModel != null && browseViewModel.BrowseProductControlModel.PageNumber > 1)
                            {
                                browseViewModel.BrowseProductControlModel.SetPageNumber(browseViewModel.BrowseProductControlModel.PageNumber - 1, PageChangeSource.ButtonClick);
                                CommandManager.InvalidateRequerySuggested();
                            }
                        }
                    });

                    // Paging here is also linked to the TTSRepeatSpeechPart function. This part's
                    // Refresh reads PageNumber and TTSBrowseItemModelsShown each time it runs, so
                    // a rebuild after the page change speaks the new page.
                    speechPart.Events.Add(new MapKeyPressToAction()
                    {
                        KeyCode = "PLUS",
                        Function = "TTSRepeatSpeechPart",
                        Action = () =>
                        {
                            // On the last page the key does nothing. For example, page 4 of 4
                            // stays on 4, while page 2 of 4 moves to 3.
                            if (browseViewModel?.BrowseProductControlModel != null && browseViewModel.BrowseProductControlModel.PageNumber < browseViewModel.BrowseProductControlModel.TotalPages)
                            {
                                browseViewModel.BrowseProductControlModel.SetPageNumber(browseViewModel.BrowseProductControlModel.PageNumber + 1, PageChangeSource.ButtonClick);
                                CommandManager.InvalidateRequerySuggested();
                            }
                        }
                    });

                    // Only items of type DisplayProductModel are counted, so other item kinds in
                    // the shown list do not add to the spoken number.
                    var titleCount = BrowseState?.TTSBrowseItemModelsShown?.Count(x => x is DisplayProductModel) ?? 0;
                    var braritoPlusNotation = BrowseFunctions.IsBraritoPlusBrowseMode ? "Brarito plus" : null;

                    speechPart.Texts.Add(new TextPart() { Text = $"You are currently browsing on page {browseViewModel?.BrowseProductControlModel?.PageNumber ?? 0} of {browseViewModel?.BrowseProductControlModel?.TotalPages ?? 0} pages and there are {titleCount} {braritoPlusNotation} titles on this screen." });

                    // When the model or page number is null, the lifted comparison with 1 is false
                    // and the sentence is skipped. The same happens with the next-page check
                    // further down.
                    if (browseViewModel?.BrowseProductControlModel?.PageNumber > 1)
                    {
                        speechPart.Texts.Add(new TextPart() { Text = $"To hear the previous {browseViewModel?.BrowseProductControlModel?.ItemsPerPage ?? 0} titles, press the minus key." });
                    }

                    // Items whose Data is not an ITitleProduct get no key and no text. They still
                    // take up a position, so later items keep their original digit.
                    if (BrowseState?.TTSBrowseItemModelsShown != null)
                    {
                        foreach (var eachTTSBrowseItemModel in BrowseState.TTSBrowseItemModelsShown)
                        {
                            if (eachTTSBrowseItemModel?.Data is ITitleProduct eachProduct)
                            {
                                // The key is the item's 1-based position in the shown list. The
                                // third item gets "3". A tenth item would get the two-character
                                // key "10".
                                var eachSelectionDigit = (BrowseState.TTSBrowseItemModelsShown.IndexOf(eachTTSBrowseItemModel) + 1).ToString();

                                // In Brarito plus mode no "more information" key is mapped and
                                // that sentence is not spoken. The add-to-cart sentence below then
                                // names the title itself, so the listener still knows which title
                                // each key belongs to.
                                if (!BrowseFunctions.IsBraritoPlusBrowseMode)
                                {
                                    // The action is a closure over this loop's item, so each digit
                                    // key opens its own title through
                                    // ProcessBrowseItemModelSelected.
                                    speechPart.Events.Add(new MapKeyPressToAction()
                                    {
                                        KeyCode = eachSelectionDigit,
                                        Action = () =>
                                        {
                                            browseViewModel.BrowseProductControlModel.ProcessBrowseItemModelSelected(eachTTSBrowseItemModel);
                                        }
                                    });

                                    speechPart.Texts.Add(new TextPart() { Text = $"For {eachProduct.ProductName}, Press {eachSelectionDigit} for more information." });
                                }

                                // The add key is only offered when the item allows adding. Its key
                                // code joins PLUS and the digit, for example "PLUS3". Text is the
                                // confirmation spoken for that key.
                                if (eachTTSBrowseItemModel.CanAdd)
                                {
                                    speechPart.Events.Add(new MapKeyPressToAction()
                                    {
                                        KeyCode = $"PLUS{eachSelectionDigit}",
                                        Text = $"you added {eachProduct.ProductName} to your cart.",
                                        Action = () =>
                                        {
                                            browseViewModel.BrowseProductControlModel.ProcessAddBrowseItemModel(eachTTSBrowseItemModel);
                                            CommandManager.InvalidateRequerySuggested();
                                        }
                                    });

                                    // null drops out of the interpolated string, so outside
                                    // Brarito plus mode the sentence starts with a space and no
                                    // title name. The title was already named in the "more
                                    // information" sentence before it.
                                    var beginningText = BrowseFunctions.IsBraritoPlusBrowseMode ? $"For {eachProduct.ProductName}, " : null;

                                    speechPart.Texts.Add(new TextPart() { Text = $"{beginningText} Press PLUS and {eachSelectionDigit} to add to cart." });
                                }
                            }
                        }
                    }

                    // Both sides are nullable, so a missing model makes the test false and the
                    // "more titles" sentence is not added.
                    if (browseViewModel?.BrowseProductControlModel?.PageNumber < browseViewModel?.BrowseProductControlModel?.TotalPages)
                    {
                        speechPart.Texts.Add(new TextPart() { Text = $"To hear {browseViewModel?.BrowseProductControlModel?.ItemsPerPage ?? 0} more titles, press the plus key." });
                    }

                    AddStartOverOrHomeEventAndText(speechPart, browseViewModel);

                    // Checkout is only announced when the cart has items. The ENTER mapping above
                    // is added whatever the count.
                    if (RentalShoppingCartService?.CurrentRentalShoppingCart?.Count > 0)
                    {
                        speechPart.Texts.Add(new TextPart() { Text = "Press Enter to Checkout." });
                    }

                    speechPart.Texts.Add(new TextPart() { Text = $"Press cancel to go back to list of options." });
                }
            };

            speechControl.SpeechParts.Add(speechPart);
        }

        /// <summary>
        /// Looping option menu. Keys 1 to 3 jump to other parts. Keys 4 to 8 are only mapped and
        /// announced when the matching button is visible. The 5000 end pause leaves room to choose.
        /// </summary>
        private static void AddSpeechPartMainMenu(ISpeechControl speechControl, Func<BrowseViewModel> getBrowseViewModelFunction)
        {
            var speechPart = new SpeechPart()
            {
                Sequence = 6,
                Name = TTSConstants.MainMenu,
                Loop = true,
                StartPause = 500,
                EndPause = 5000
            };

            speechPart.Refresh = () =>
            {
                speechPart.Clear();

                var browseViewModel = getBrowseViewModelFunction();

                if (browseViewModel != null)
                {
                    AddNextAudioSnippetEvent(speechPart);

                    // These three jumps are added on every refresh, whatever the sort. The letter
                    // option text further down is spoken only in title sort.
                    speechPart.Events.Add(new MapKeyPress()
                    {
                        KeyCode = "1",
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.GeneralInfo
                    });

                    speechPart.Events.Add(new MapKeyPress()
                    {
                        KeyCode = "2",
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.GotoAlphaCharacter
                    });

                    speechPart.Events.Add(new MapKeyPress()
                    {
                        KeyCode = "3",
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.FilterItems
                    });

                    // Key 4 toggles the title family through the same handler as the on-screen
                    // button. The Text "Switching" goes with the key mapping.
                    if (browseViewModel.SwitchProductFamilyButton1Visibility == Visibility.Visible)
                    {
                        speechPart.Events.Add(new MapKeyPressToAction()
                        {
                            KeyCode = "4",
                            Text = $"Switching",
                            Action = () =>
                            {
                                browseViewModel?.ProcessOnToggleTitleFamilyButton1Clicked();
                            }
                        });
                    }

                    AddCheckOutEvent(speechPart, browseViewModel);

                    // For example, in Brarito plus mode with the Movies family this reads "To
                    // browse all Brarito plus Movies, press 1.".
                    speechPart.Texts.Add(new TextPart() { Text = $"To browse all {(BrowseFunctions.IsBraritoPlusBrowseMode ? $"Brarito plus {BrowsingFamily}" : BrowsingFamily)}, press 1." });

                    if (BrowseState.BrowseSelectedSort == BrowseSelectedSort.Title)
                    {
                        speechPart.Texts.Add(new TextPart() { Text = "To browse all starting at a specific letter of the alphabet press 2." });
                    }

                    speechPart.Texts.Add(new TextPart() { Text = "To filter your selection choices press 3." });

                    if (browseViewModel.SwitchProductFamilyButton1Visibility == Visibility.Visible)
                    {
                        // Names the family the toggle switches to: "Games" while browsing Movies,
                        // otherwise "Movies".
                        speechPart.Texts.Add(new TextPart() { Text = $"To select {(BrowseState.TitleFamily == TitleFamily.Movies ? "Games" : "Movies")} press 4." });
                    }

                    // Key 5 is bound to sign in or sign out, depending on which buttons are
                    // visible.
                    if (browseViewModel.SignInButtonVisibility == Visibility.Visible)
                    {
                        speechPart.Texts.Add(new TextPart() { Text = $"To sign in press 5." });

                        speechPart.Events.Add(new MapKeyPressToAction()
                        {
                            KeyCode = "5",
                            Action = () =>
                            {
                                browseViewModel?.ProcessOnSignInButtonClicked();
                            }
                        });
                    }

                    // Sign out is offered when either the regular sign-out button or the Brarito
                    // plus sign-out grid is visible.
                    if (browseViewModel.SignOutButtonVisibility == Visibility.Visible ||
                        browseViewModel.ADABraritoPlusSignOutGridVisibility == Visibility.Visible)
                    {
                        speechPart.Texts.Add(new TextPart() { Text = $"To sign out press 5." });

                        speechPart.Events.Add(new MapKeyPressToAction()
                        {
                            KeyCode = "5",
                            Action = () =>
                            {
                                browseViewModel?.ProcessOnSignOutButtonClicked();
                            }
                        });
                    }

                    if (browseViewModel.MyPerksButtonVisibility == Visibility.Visible || browseViewModel.MyPerksBraritoPlusButtonVisibility == Visibility.Visible)
                    {
                        speechPart.Texts.Add(new TextPart() { Text = $"To access my Perks press 6." });

                        speechPart.Events.Add(new MapKeyPressToAction()
                        {
                            KeyCode = "6",
                            Action = () =>
                            {
                                browseViewModel?.ProcessOnMyPerksButtonClicked();
                            }
                        });
                    }

                    // Keys 7 and 8 run the view model's commands. Execute gets null as its
                    // parameter, and the `?.` skips a missing command.
                    if (browseViewModel.ViewBraritoPlusMoviesButtonVisibility == Visibility.Visible)
                    {
                        speechPart.Texts.Add(new TextPart() { Text = $"To browse Brarito plus movies press 7." });

                        speechPart.Events.Add(new MapKeyPressToAction()
                        {
                            KeyCode = "7",
                            Action = () =>
                            {
                                browseViewModel?.ViewBraritoPlusMoviesCommand?.Execute(null);
                            }
                        });
                    }

                    if (browseViewModel.BackToAllMoviesButtonVisibility == Visibility.Visible)
                    {
                        speechPart.Texts.Add(new TextPart() { Text = $"To go back to all movies press 8." });

                        speechPart.Events.Add(new MapKeyPressToAction()
                        {
                            KeyCode = "8",
                            Action = () =>
                            {
                                browseViewModel?.BackToAllMoviesCommand?.Execute(null);
                            }
                        });
                    }

                    AddStartOverOrHomeEventAndText(speechPart, browseViewModel);
                }
            };

            speechControl.SpeechParts.Add(speechPart);
        }

        /// <summary>
        /// Looping filter menu. Digit keys are numbered in order across the visible format button,
        /// the visible price range button and the visible filters. TAB jumps to GeneralInfo and
        /// CANCEL returns to the title list.
        /// </summary>
        private static void AddSpeechPartFilterSelection(ISpeechControl speechControl, Func<BrowseViewModel> getBrowseViewModelFunction)
        {
            var speechPart = new SpeechPart()
            {
                Sequence = 7,
                Name = TTSConstants.FilterItems,
                Loop = true,
                StartPause = 500,
                EndPause = 5000
            };

            speechPart.Refresh = () =>
            {
                speechPart.Clear();

                var browseViewModel = getBrowseViewModelFunction();

                if (browseViewModel != null)
                {
                    speechPart.Events.Add(new MapKeyPress()
                    {
                        KeyCode = "TAB",
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.GeneralInfo
                    });

                    speechPart.Events.Add(new MapKeyPress()
                    {
                        KeyCode = "CANCEL",
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.AvailableTitles
                    });

                    // Next free digit. It goes up only when a fixed filter button is visible, so
                    // price range gets key 1 when format is hidden and key 2 when it is shown.
                    var keyCodeNumber = 1;

                    if (browseViewModel?.BrowseFilterBarModel?.FormatFilterButtonVisibility == Visibility.Visible)
                    {
                        speechPart.Events.Add(new MapKeyPressToAction()
                        {
                            KeyCode = "1",
                            Action = () =>
                            {
                                browseViewModel?.BrowseFilterBarModel.ProcessOnFormatFilterButtonClicked();

                                CommandManager.InvalidateRequerySuggested();
                            }
                        });

                        speechPart.Texts.Add(new TextPart() { Text = $"To filter by format press 1." });

                        keyCodeNumber++;
                    }

                    if (browseViewModel?.BrowseFilterBarModel?.PriceRangeFilterButtonVisibility == Visibility.Visible)
                    {
                        speechPart.Events.Add(new MapKeyPressToAction()
                        {
                            KeyCode = keyCodeNumber.ToString(),
                            Action = () =>
                            {
                                browseViewModel?.BrowseFilterBarModel.ProcessOnPriceRangeFilterButtonClicked();

                                CommandManager.InvalidateRequerySuggested();
                            }
                        });

                        speechPart.Texts.Add(new TextPart() { Text = $"To filter by price range press {keyCodeNumber}." });

                        keyCodeNumber++;
                    }

                    if (browseViewModel?.BrowseFilterBarModel?.Filters != null)
                    {
                        foreach (var eachFilter in browseViewModel.BrowseFilterBarModel.Filters.Where(f => f.IsVisible))
                        {
                            // The key adds the filter's index in the full Filters list, hidden
                            // ones included, to keyCodeNumber. With format and price both visible,
                            // keyCodeNumber is 3, so the filter at index 0 gets "3" and the one at
                            // index 2 gets "5".
                            var keyCodeNumberString = (browseViewModel.BrowseFilterBarModel.Filters.IndexOf(eachFilter) + keyCodeNumber).ToString();

                            // These mappings have both an Action and a skip to GeneralInfo, so
                            // after the filter is applied the listener goes to the browse summary.
                            speechPart.Events.Add(new MapKeyPressToAction()
                            {
                                KeyCode = keyCodeNumberString,
                                Action = () =>
                                {
                                    browseViewModel?.BrowseFilterBarModel.ProcessOnBrowseFilterButtonClicked(eachFilter);

                                    CommandManager.InvalidateRequerySuggested();
                                },
                                Function = "TTSSkipToSpeechPart",
                                Value = TTSConstants.GeneralInfo
                            });

                            speechPart.Texts.Add(new TextPart() { Text = $"To filter by {eachFilter.Text} press {keyCodeNumberString}." });
                        }
                    }

                    speechPart.Texts.Add(new TextPart() { Text = $"To cancel press CANCEL." });
                }
            };

            speechControl.SpeechParts.Add(speechPart);
        }

        /// <summary>
        /// Letter picker in phone-keypad style. Pressing any digit once selects the "#" group.
        /// Pressing a digit several times steps through its letters, so 2 twice gives A and 7 five
        /// times gives S. These keys are only mapped in title sort. In any other sort only TAB,
        /// CANCEL and the closing sentence remain.
        /// </summary>
        private static void AddSpeechPartGotoAlphaCharacter(ISpeechControl speechControl, Func<BrowseViewModel> getBrowseViewModelFunction)
        {
            var speechPart = new SpeechPart()
            {
                Sequence = 8,
                Name = TTSConstants.GotoAlphaCharacter,
                Loop = true,
                StartPause = 500,
                EndPause = 250
            };

            speechPart.Refresh = () =>
            {
                speechPart.Clear();

                var browseViewModel = getBrowseViewModelFunction();

                if (browseViewModel != null)
                {
                    speechPart.Events.Add(new MapKeyPress()
                    {
                        KeyCode = "TAB",
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.GeneralInfo
                    });

                    speechPart.Events.Add(new MapKeyPress()
                    {
                        KeyCode = "CANCEL",
                        Function = "TTSSkipToSpeechPart",
                        Value = TTSConstants.AvailableTitles
                    });

                    if (BrowseState.BrowseSelectedSort == BrowseSelectedSort.Title)
                    {
                        // Each call maps one repeated-digit key code to a group name. Keys 7 and 9
                        // have four letters each, so they reach five presses ("77777", "99999").
                        AddAlphaCharacterEvent(speechPart, browseViewModel, "0", "#");
                        AddAlphaCharacterEvent(speechPart, browseViewModel, "1", "#");
                        AddAlphaCharacterEvent(speechPart, browseViewModel, "2", "#");
                        AddAlphaCharacterEvent(speechPart, browseViewModel, "22", "A");
                        AddAlphaCharacterEvent(speechPart, browseViewModel, "222", "B");
                        AddAlphaCharacterEvent(speechPart, browseViewModel, "2222", "C");
                        AddAlphaCharacterEvent(speechPart, browseViewModel, "3", "#");
                        AddAlphaCharacterEvent(speechPart, browseViewModel, "33", "D");
                        AddAlphaCharacterEvent(speechPart, browseViewModel, "333", "E");
                        AddAlphaCharacterEvent(speechPart, browseViewModel, "3333", "F");
                        AddAlphaCharacterEvent(speechPart, browseViewModel, "4", "#");
                        AddAlphaCharacterEvent(speechPart, browseViewModel, "44", "G");
                        AddAlphaCharacterEvent(speechPart, browseViewModel, "444", "H");
                        AddAlphaCharacterEvent(speechPart, browseViewModel, "4444", "I");
                        AddAlphaCharacterEvent(speechPart, browseViewModel, "5", "#");
                        AddAlphaCharacterEvent(speechPart, browseViewModel, "55", "J");
                        AddAlphaCharacterEvent(speechPart, browseViewModel, "555", "K");
                        AddAlphaCharacterEvent(speechPart, browseViewModel, "5555", "L");
                        AddAlphaCharacterEvent(speechPart, browseViewModel, "6", "#");
                        AddAlphaCharacterEvent(speechPart, browseViewModel, "66", "M");
                        AddAlphaCharacterEvent(speechPart, browseViewModel, "666", "N");
                        AddAlphaCharacterEvent(speechPart, browseViewModel, "6666", "O");
                        AddAlphaCharacterEvent(speechPart, browseViewModel, "7", "#");
                        AddAlphaCharacterEvent(speechPart, browseViewModel, "77", "P");
                        AddAlphaCharacterEvent(speechPart, browseViewModel, "777", "Q");
                        AddAlphaCharacterEvent(speechPart, browseViewModel, "7777", "R");
                        AddAlphaCharacterEvent(speechPart, browseViewModel, "77777", "S");
                        AddAlphaCharacterEvent(speechPart, browseViewModel, "8", "#");
                        AddAlphaCharacterEvent(speechPart, browseViewModel, "88", "T");
                        AddAlphaCharacterEvent(speechPart, browseViewModel, "888", "U");
                        AddAlphaCharacterEvent(speechPart, browseViewModel, "8888", "V");
                        AddAlphaCharacterEvent(speechPart, browseViewModel, "9", "#");
                        AddAlphaCharacterEvent(speechPart, browseViewModel, "99", "W");
                        AddAlphaCharacterEvent(speechPart, browseViewModel, "999", "X");
                        AddAlphaCharacterEvent(speechPart, browseViewModel, "9999", "Y");
                        AddAlphaCharacterEvent(speechPart, browseViewModel, "99999", "Z");

                        speechPart.Texts.Add(new TextPart() { Text = $"Choose a letter using the numeric keypad." });
                        speechPart.Texts.Add(new TextPart() { Text = $"Pressing any number once will set the page to titles starting with a number." });
                        speechPart.Texts.Add(new TextPart() { Text = $"Pressing the number 2 twice, will set the page to titles starting with the letter A." });
                        speechPart.Texts.Add(new TextPart() { Text = $"Pressing the number 2 three times, will set the page to titles starting with the letter B." });
                        speechPart.Texts.Add(new TextPart() { Text = $"and so on." });
                    }

                    speechPart.Texts.Add(new TextPart() { Text = $"Press cancel to go back to list of options." });
                }
            };

            speechControl.SpeechParts.Add(speechPart);
        }

        private static void AddSpeechPartPostAlphaSelectionPause(ISpeechControl speechControl, Func<BrowseViewModel> getBrowseViewModelFunction)
        {
            // Note no "Refresh", we want this to never change.

            var speechPart = new SpeechPart()
            {
                Sequence = 11,
                Name = TTSConstants.PostAlphaSelectionPause,
                Loop = false,
                StartPause = 250,
                EndPause = 250
            };

            speechControl.SpeechParts.Add(speechPart);
        }

        /// <summary>
        /// Speaks the message left by the last letter selection when that group had no titles, then
        /// moves on to AvailableTitles.
        /// </summary>
        private static void AddSpeechPartAlphaSelectionEmpty(ISpeechControl speechControl, Func<BrowseViewModel> getBrowseViewModelFunction)
        {
            var speechPart = new SpeechPart()
            {
                Sequence = 12,
                Name = TTSConstants.AlphaSelectionEmpty,
                Loop = false,
                StartPause = 500,
                EndPause = 2000
            };

            speechPart.Refresh = () =>
            {
                speechPart.Clear();

                // The message is static and is set by the letter key action in
                // AddAlphaCharacterEvent. If the chosen group had titles, the message is null and
                // this part speaks nothing.
                if (SelectedAlphaGroupEmptyMessage != null)
                {
                    speechPart.Texts.Add(new TextPart() { Text = SelectedAlphaGroupEmptyMessage });
                }

                // Success and Failure name the same part, so speech goes back to the title list
                // after the message either way.
                speechPart.RegularExpression = new RegularExpression()
                {
                    Success = TTSConstants.AvailableTitles,
                    Failure = TTSConstants.AvailableTitles,
                };
            };

            speechControl.SpeechParts.Add(speechPart);
        }

        /// <summary>
        /// Silent part whose only job is to send speech to AvailableTitles when it is reached.
        /// </summary>
        private static void AddSpeechPartGotoAvailableTitles(ISpeechControl speechControl, Func<BrowseViewModel> getBrowseViewModelFunction)
        {
            var speechPart = new SpeechPart()
            {
                Sequence = 13,
                Name = TTSConstants.GotoSpeechPartAvailableTitles,
                Loop = false,
                StartPause = 250,
                EndPause = 250
            };

            speechPart.Refresh = () =>
            {
                speechPart.Clear();

                speechPart.RegularExpression = new RegularExpression()
                {
                    // Jump...
                    Success = TTSConstants.AvailableTitles,
                    Failure = TTSConstants.AvailableTitles,
                };
            };

            speechControl.SpeechParts.Add(speechPart);
        }

        /// <summary>
        /// Shared across every control this class builds, because it is static. Each letter key
        /// action resets it before choosing a group, so a stale message does not carry over.
        /// </summary>
        private static string SelectedAlphaGroupEmptyMessage { get; set; }

        /// <summary>
        /// Maps one key code to selecting the group named alphaCharacter. The key's Text confirms
        /// the choice, then speech skips to PostAlphaSelectionPause.
        /// </summary>
        private static void AddAlphaCharacterEvent(ISpeechPart speechPart, BrowseViewModel browseViewModel, string keyCode, string alphaCharacter)
        {
            speechPart.Events.Add(new MapKeyPressToAction()
            {
                KeyCode = keyCode,
                Action = () =>
                {
                    SelectedAlphaGroupEmptyMessage = null;

                    // Takes the first group item whose Name matches. If there is none, nothing is
                    // clicked and the message stays null.
                    var browseGroupSelectionItem = browseViewModel?.BrowseGroupSelection?.GroupSelectionItems.FirstOrDefault(x => x.Name == alphaCharacter);

                    if (browseGroupSelectionItem != null)
                    {
                        // The group is clicked even when it is disabled. IsEnabled is then read to
                        // decide whether to leave the "no titles" message for AlphaSelectionEmpty.
                        browseViewModel?.BrowseGroupSelection?.OnGroupSelectionItemClicked(browseGroupSelectionItem);

                        if (!browseGroupSelectionItem.IsEnabled)
                        {
                            SelectedAlphaGroupEmptyMessage = $"There are no titles starting with the letter {browseGroupSelectionItem?.Name}.";
                        }

                        CommandManager.InvalidateRequerySuggested();
                    }
                },
                Text = $"You have selected '{alphaCharacter}'",
                Function = "TTSSkipToSpeechPart",
                Value = TTSConstants.PostAlphaSelectionPause
            });
        }

        /// <summary>
        /// Any TitleFamily value other than Movies is spoken as "Games".
        /// </summary>
        private static string BrowsingFamily => BrowseState.TitleFamily != TitleFamily.Movies ? "Games" : "Movies";

        /// <summary>
        /// Read from the session singleton each time it is accessed, so parts refreshed later see
        /// the current browse state.
        /// </summary>
        private static IBrowseState BrowseState => Session.Session.Instance.BrowseState;

        /// <summary>
        /// Maps key 0 to the home action or the start-over action, depending on which filter bar
        /// button is visible, and adds the same spoken sentence. BrowseFilterBarModel is
        /// dereferenced without a null check, so callers need a view model with a filter bar.
        /// </summary>
        private static void AddStartOverOrHomeEventAndText(ISpeechPart speechPart, BrowseViewModel browseViewModel)
        {
            if (browseViewModel.BrowseFilterBarModel.HomeButtonVisibility == Visibility.Visible)
            {
                speechPart.Events.Add(new MapKeyPressToAction()
                {
                    KeyCode = "0",
                    Action = () =>
                    {
                        browseViewModel?.BrowseFilterBarModel?.ProcessOnHomeButtonClicked();
                    }
                });

                speechPart.Texts.Add(new TextPart() { Text = "Press 0 to quit." });
            }

            if (browseViewModel.BrowseFilterBarModel.StartOverButtonVisibility == Visibility.Visible)
            {
                speechPart.Events.Add(new MapKeyPressToAction()
                {
                    KeyCode = "0",
                    Action = () =>
                    {
                        browseViewModel?.BrowseFilterBarModel?.ProcessOnStartOverButtonClicked();
                    }
                });

                speechPart.Texts.Add(new TextPart() { Text = "Press 0 to quit." });
            }
        }

        /// <summary>
        /// ENTER runs checkout through the view model held when the part was refreshed. A null view
        /// model makes the press do nothing.
        /// </summary>
        private static void AddCheckOutEvent(ISpeechPart speechPart, BrowseViewModel browseViewModel)
        {
            speechPart.Events.Add(new MapKeyPressToAction()
            {
                KeyCode = "ENTER",
                Action = () =>
                {
                    browseViewModel?.ProcessOnCheckOutButtonClicked();
                }
            });
        }

        /// <summary>
        /// TAB is handed to the engine's TTSNextAudioSnippet function with no Value. Parts that add
        /// this use TAB to move to the next snippet, while the filter and letter parts map TAB to
        /// GeneralInfo instead.
        /// </summary>
        private static void AddNextAudioSnippetEvent(ISpeechPart speechPart)
        {
            speechPart.Events.Add(new MapKeyPress()
            {
                KeyCode = "TAB",
                Function = "TTSNextAudioSnippet"
            });
        }

        /// <summary>
        /// Only a count of exactly 1 gives "Title". Zero, more than one, or a missing cart all give
        /// "Titles".
        /// </summary>
        private static string GetCartTitlePlurality()
        {
            return RentalShoppingCartService?.CurrentRentalShoppingCart?.Count == 1 ? "Title" : "Titles";
        }

        /// <summary>
        /// Resolved from the service locator on every access. Nothing caches it, so each refresh
        /// uses whatever service is registered at that time.
        /// </summary>
        private static IRentalShoppingCartService RentalShoppingCartService => ServiceLocator.Instance.GetService<IRentalShoppingCartService>();
    }
}
