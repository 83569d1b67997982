/*
 * Builds the browse screen's top menu and its bottom check-out bar for BrowseViewController, using
 * the shared static BrowseState. CreateMenuButtons fills a TopMenuModel. For movies it adds either
 * a row of filter and sort check-mark buttons, when the kiosk configuration turns on top filter
 * buttons, or a row of genre buttons. For any other title family it adds an "all" button and a
 * button that switches to movies. ConfigureCheckOutBar wires click handlers and routed commands
 * onto a BrowseViewModel and sets its texts, style and visibilities from cart, sign-in and
 * BraritoPlus state. The handlers log an analytics button press, then change BrowseState or go
 * through HandleFilterButtonClick, and some rebuild the view so the menu matches the new state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Resources;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.Analytics;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.Model.AppMode;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Model.Browse;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.RentalProduct;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.Model.Session;
using Brarito.Rental.Model.UI;
using Brarito.Rental.Model.UI.Message;
using Brarito.Rental.Model.View;
using Brarito.Rental.Services.Configuration;
using Brarito.Rental.UI;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Models.Product;
using Brarito.HardwareServices.Proxy.ComponentModel;
using Brarito.Rental.Model.Configurations;
using Brarito.Rental.Model.DynamicRoutingCommand;
using Brarito.Rental.Model.Personalization;
using Brarito.Rental.Model.Session.EventArgs;
using Brarito.Rental.Model.Trigger.Event;
using Brarito.Rental.Model.Trigger.Event.EventArgs;
using Brarito.Rental.Model.Trigger.Event.Filter;
using Brarito.Rental.Model.Trigger.Handler;
using Brarito.Rental.UI.Controllers.AppModeHandler;
using Brarito.Rental.UI.Models.ShoppingCart;
using Brarito.Rental.UI.Properties;
using Brarito.Rental.UI.ProductImage;
using Brarito.Rental.UI.Resources;
using Configuration = Brarito.Rental.Services.Configuration.Configuration;
using Point = System.Windows.Point;
using Brarito.Rental.Model.Product;

#pragma warning disable 1591

namespace Brarito.Rental.Services.Controllers
{
    public partial class BrowseViewController : BaseViewController
    {
        /// <summary>
        /// In the filter-button branch the check-mark list is replaced and the method returns
        /// early. In the genre branches buttons are appended to MenuButtons, so anything already in
        /// that list is kept.
        /// </summary>
        private static void CreateMenuButtons(TopMenuModel topMenuModel)
        {
            if (BrowseState.TitleFamily == TitleFamily.Movies)
            {
                if (Services.Configuration.Configuration.Instance.KioskSession.Browse.ShowTopFilterButtons)
                {
                    Style unselectedStyle = WPFFunctions.GetStyle(GetViewUserControl(), "button_selectable_unselected_style");
                    Style selectedStyle = WPFFunctions.GetStyle(GetViewUserControl(), "button_selectable_selected_style");

                    // When the sort is Top, all six check-mark buttons collapse whatever their own
                    // Show checks return. The A-Z button also switches to its exit form, from the
                    // same condition recomputed below.
                    bool showTop = BrowseState.BrowseSelectedSort == BrowseSelectedSort.Top;
                    // In BraritoPlus browse mode the text width limit widens to 220 for the genre,
                    // rating, format and sort buttons.
                    bool nowShowingIsSelected = BrowseFunctions.IsBraritoPlusBrowseMode;

                    bool selectedGenreHasValue = BrowseState.Genre.HasValue;
                    // With a genre set, the label is looked up by key "genre_" plus the enum's
                    // numeric value, so genre value 5 reads key "genre_5". Width limit outside
                    // BraritoPlus mode: 104 while unselected and showing its arrow, 128 once a
                    // genre is chosen.
                    CheckMarkButtonModel genreSelectionPopupButtonModel = new CheckMarkButtonModel(unselectedStyle, selectedStyle)
                    {
                        Visibility = ShowGenreSelectionPopupButton() && !showTop ? Visibility.Visible : Visibility.Collapsed,
                        IsSelected = selectedGenreHasValue,
                        Text = !selectedGenreHasValue ? Resources.genre_selection_popup_button_text :
                            Resources.ResourceManager.GetString(string.Format("genre_{0}", (long)BrowseState.Genre.Value)),
                        ShowArrow = !selectedGenreHasValue,
                        TextMaxWidth = nowShowingIsSelected ? 220 : !selectedGenreHasValue ? 104 : 128
                    };
                    genreSelectionPopupButtonModel.OnClicked += GenreSelectionPopupButtonModel_OnClicked;

                    // The key looked up falls back to the rating type's default when no rating is
                    // set. A failed lookup leaves ratingsProperty null, which is why the label
                    // falls back to "None"; that label is only used when a rating is actually
                    // selected.
                    bool selectedRatingHasValue = BrowseState.Rating.HasValue;
                    RatingsProperty ratingsProperty;
                    RatingsProperties.Properties.TryGetValue(BrowseState.Rating.GetValueOrDefault(), out ratingsProperty);

                    CheckMarkButtonModel ratingSelectionPopupButtonModel = new CheckMarkButtonModel(unselectedStyle, selectedStyle)
                    {
                        Visibility = ShowRatingSelectionPopupButton() && !showTop ? Visibility.Visible : Visibility.Collapsed,
                        IsSelected = selectedRatingHasValue,
                        Text = !selectedRatingHasValue ? Resources.rating_selection_popup_button_text : ratingsProperty?.Name ?? "None",
                        ShowArrow = !selectedRatingHasValue,
                        TextMaxWidth = nowShowingIsSelected ? 220 : !selectedRatingHasValue ? 104 : 128
                    };
                    ratingSelectionPopupButtonModel.OnClicked += RatingSelectionPopupButtonModel_OnClicked;

                    // Only these four title types count as an active format filter. Any other
                    // type, such as None, shows the button unselected with its arrow.
                    bool hasFormatFilter = BrowseState.TitleType == TitleType.Dvd ||
                                           BrowseState.TitleType == TitleType.BluRay ||
                                           BrowseState.TitleType == TitleType.Blackcode || 
                                           BrowseState.TitleType == TitleType.EarAudio;

                    CheckMarkButtonModel formatSelectionPopupButtonModel = new CheckMarkButtonModel(unselectedStyle, selectedStyle)
                    {
                        Visibility = ShowTopFormatFilterButton() && !showTop ?
                            Visibility.Visible : Visibility.Collapsed,
                        IsSelected = hasFormatFilter,
                        Text = GetFormatSelectionPopupButtonText(),
                        ShowArrow = !hasFormatFilter,
                        TextMaxWidth = nowShowingIsSelected ? 220 : !hasFormatFilter ? 104 : 128
                    };
                    formatSelectionPopupButtonModel.OnClicked += FormatSelectionPopupButtonModel_OnClicked;

                    // The deals and to-buy buttons get their selection from BrowseMode and keep a
                    // fixed 128 width limit in every mode.
                    CheckMarkButtonModel dealsFilterButtonModel = new CheckMarkButtonModel(unselectedStyle, selectedStyle)
                    {
                        Visibility = ShowTopDealsFilterButton() && !showTop ? Visibility.Visible : Visibility.Collapsed,
                        IsSelected = BrowseState.BrowseMode == BrowseViewFilter.Deals,
                        Text = Resources.deals_button,
                        TextMaxWidth = 128
                    };
                    dealsFilterButtonModel.OnClicked += DealsFilterButtonModel_OnClicked;

                    CheckMarkButtonModel toBuyFilterButtonModel = new CheckMarkButtonModel(unselectedStyle, selectedStyle)
                    {
                        Visibility = ShowTopForSaleButton() && !showTop ? Visibility.Visible : Visibility.Collapsed,
                        IsSelected = BrowseState.BrowseMode == BrowseViewFilter.ToBuy,
                        Text = Resources.to_buy_button,
                        TextMaxWidth = 128
                    };
                    toBuyFilterButtonModel.OnClicked += ToBuyFilterButtonModel_OnClicked;

                    // The current sort is resolved once and only feeds the sort button's small
                    // text.
                    BrowseSort browseSort = GetBrowseSort();

                    // The sort button never shows as selected. It shows the current sort in
                    // SmallText and always shows a down arrow instead of the side arrow.
                    CheckMarkButtonModel sortSelectionPopupButtonModel = new CheckMarkButtonModel(unselectedStyle, selectedStyle)
                    {
                        Visibility = ShowSortSelectionPopupButton() && !showTop ? Visibility.Visible : Visibility.Collapsed,
                        IsSelected = false,
                        Text = Resources.sort_selection_popup_button_text,
                        SmallText = GetSortSelectionPopupButtonText(browseSort),
                        TextMaxWidth = nowShowingIsSelected ? 220 : 128,
                        ShowDownArrow = true
                    };
                    sortSelectionPopupButtonModel.OnClicked += SortSelectionPopupButtonModel_OnClicked;

                    // List order is the order in which the buttons are handed to the top menu.
                    List<CheckMarkButtonModel> newModels = new List<CheckMarkButtonModel>()
                    {
                        genreSelectionPopupButtonModel,
                        ratingSelectionPopupButtonModel,
                        formatSelectionPopupButtonModel,
                        dealsFilterButtonModel,
                        toBuyFilterButtonModel,
                        sortSelectionPopupButtonModel
                    };

                    // Assignment, not append, so any earlier check-mark list on the model is
                    // discarded.
                    topMenuModel.CheckMarkButtonModels = newModels;
                    topMenuModel.AZButtonVisibility = ShowTopAZButton() ? Visibility.Visible : Visibility.Collapsed;
                    bool showExitButton = BrowseState.BrowseSelectedSort == BrowseSelectedSort.Top;
                    topMenuModel.AZButtonIconVisibility = showExitButton ? Visibility.Collapsed : Visibility.Visible;
                    topMenuModel.AZButtonExitIconVisibility = showExitButton ? Visibility.Visible : Visibility.Collapsed;
                    topMenuModel.AZButtonText = showExitButton ? Resources.abc_exit_button : Resources.abc_button;
                    topMenuModel.OnAZButtonClicked += TopMenuModel_OnAZButtonClicked;
                    // Returning here means filter buttons and genre buttons never both appear for
                    // movies in one call.
                    return;
                }

                // When redemption applies, the five standard genre buttons narrow from 121 to 101
                // so the sign-out button added below fits in the row.
                bool braritoPlusRedemption = PersonalizationFunctions.IsSignedIn && BraritoPlusFunctions.CanShowBraritoPlusRedemption;
                // This value is passed as isDeselectable, so genre buttons can be deselected only
                // outside ADA mode.
                bool interactionsTimeout = !IsADAMode;

                BrowseMenuButton selfHelpButton = null;
                // Self-help and the "all" button swap widths by culture (142/121 in Spanish,
                // 121/142 otherwise), so the row total stays near constant. Example: no redemption
                // is 5×121+121+142 = 868. Spanish with redemption is 5×101+142+121+101 = 869.
                int selfHelpButtonWidth = OrchestrationService.IsCultureSpanish() ? 142 : 121;
                selfHelpButton = CreateGenreMenuButton(Genres.SelfHelp, true, selfHelpButtonWidth, interactionsTimeout);

                topMenuModel.MenuButtons.AddRange(new List<BrowseMenuButton>()
                {
                    CreateGenreMenuButton(Genres.NewReleases, true, braritoPlusRedemption ? 101 : 121, interactionsTimeout),
                    CreateGenreMenuButton(Genres.Popular, true, braritoPlusRedemption ? 101 : 121, interactionsTimeout),
                    CreateGenreMenuButton(Genres.Action, true, braritoPlusRedemption ? 101 : 121, interactionsTimeout),
                    CreateGenreMenuButton(Genres.Comedy, true, braritoPlusRedemption ? 101 : 121, interactionsTimeout),
                    CreateGenreMenuButton(Genres.Family, true, braritoPlusRedemption ? 101 : 121, interactionsTimeout),
                    selfHelpButton,
                    CreateGenreMenuButton(null, true, OrchestrationService.IsCultureSpanish() ? 121 : 142)
                });

                if (braritoPlusRedemption)
                {
                    topMenuModel.MenuButtons.Add(CreateSignOutMenuButton());
                }
            }
            else
            {
                // For non-movie families the null-genre button resolves to the "Games_ALL" text.
                // The switch-to-movies button is pinned at X 792.
                topMenuModel.MenuButtons.AddRange(new List<BrowseMenuButton>()
                {
                    CreateGenreMenuButton(null, true, 184),
                    CreateProductFamilyMenuButton(TitleFamily.Movies, ArrowDirection.Right, 792)
                });
            }
        }

        /// <summary>
        /// Passing -1 means the button gets no fixed position.
        /// </summary>
        private static BrowseProductFamilyMenuButton CreateProductFamilyMenuButton(TitleFamily productFamily, ArrowDirection arrowDirection)
        {
            return CreateProductFamilyMenuButton(productFamily, arrowDirection, -1);
        }

        /// <summary>
        /// Width 101 matches the narrowed genre buttons used when this button is shown.
        /// </summary>
        private static SignOutMenuButton CreateSignOutMenuButton()
        {
            return new SignOutMenuButton()
            {
                Text = Resources.sign_out_button,
                IsSelected = false,
                Width = 101
            };
        }

        /// <summary>
        /// Movies gives the To_Movies text and any other family gives To_Games. Any x of 0 or more
        /// pins the button at that X; -1 leaves its position to the layout.
        /// </summary>
        private static BrowseProductFamilyMenuButton CreateProductFamilyMenuButton(TitleFamily productFamily, ArrowDirection arrowDirection, int x)
        {
            string text = productFamily == TitleFamily.Movies ? Resources.To_Movies : Resources.To_Games;
            BrowseProductFamilyMenuButton browseProductFamilyMenuButton = new BrowseProductFamilyMenuButton()
            {
                Text = text,
                FilterValue = productFamily,
                ArrowDirection = arrowDirection,
                IsButtonEnabled = true
            };
            if (x > -1)
            {
                browseProductFamilyMenuButton.X = x;
                browseProductFamilyMenuButton.FixedPosition = true;
            }
            return browseProductFamilyMenuButton;
        }

        /// <summary>
        /// A button is selected when highlighting is on and the state genre equals its genre.
        /// Because nullable comparison treats null == null as true, the null "all" button is
        /// selected whenever no genre filter is active.
        /// </summary>
        private static BrowseGenreMenuButton CreateGenreMenuButton(Genres? genre, bool highlightSelectedGenre, int width, bool isDeselectable = false)
        {
            Genres? currentStateGenre = BrowseState.Genre;
            BrowseGenreMenuButton model = new BrowseGenreMenuButton()
            {
                FilterValue = genre,
                IsSelected = highlightSelectedGenre && currentStateGenre == genre,
                IsDeselectable = isDeselectable,
            };

            // The button is explicitly enabled only when it is both selected and deselectable, so
            // tapping a chosen genre can clear it. Otherwise IsButtonEnabled keeps the model's
            // default.
            if (model.IsSelected && model.IsDeselectable)
            {
                model.IsButtonEnabled = true;
            }

            // Resource key choice: a genre gives "genre_{number}"; no genre on movies gives
            // "Movies_ALL"; no genre on any other family gives "Games_ALL".
            string resourceString = "Games_ALL";
            if (genre.HasValue)
            {
                resourceString = string.Format("genre_{0}", (int)genre.Value);
            }
            else if (BrowseState.TitleFamily == TitleFamily.Movies)
            {
                resourceString = "Movies_ALL";
            }

            // ResourceManager.GetString returns null when the key has no entry, so an unknown
            // genre number yields a null label.
            model.Text = Resources.ResourceManager.GetString(resourceString);
            model.Width = width;
            return model;
        }

        /// <summary>
        /// Resolved from the service locator on every access; nothing is cached.
        /// </summary>
        private static IIdleTimerService IdleTimerService => ServiceLocator.Instance.GetService<IIdleTimerService>();

        private static ITimerService TimerService => ServiceLocator.Instance.GetService<ITimerService>();

        /// <summary>
        /// The speech-control callback is installed only when a TTS service exists, TTS is enabled
        /// and the view control is present. Otherwise OnGetSpeechControl is left as it was.
        /// </summary>
        private static void ConfigureTTS(BrowseViewModel browseViewModel)
        {
            ITextToSpeechService textToSpeechService = ServiceLocator.Instance.GetService<ITextToSpeechService>();
            FrameworkElement viewUserControl = GetViewUserControl();
            if (textToSpeechService != null && textToSpeechService.TTSEnabled && viewUserControl != null)
            {
                browseViewModel.OnGetSpeechControl = () =>
                {
                    // Passes the GetViewModel<BrowseViewModel> method itself, so the view model is
                    // fetched when speech is requested rather than now.
                    return BrowseViewTextToSpeech.GetSpeechControl(GetViewModel<BrowseViewModel>);
                };
            }
        }

        /// <summary>
        /// False when either the cart service or the current cart is null.
        /// </summary>
        private static bool InTitleMarketingMode => RentalShoppingCartService?.CurrentRentalShoppingCart?.InCartTitleMarketing ?? false;

        /// <summary>
        /// A null view model leaves everything untouched.
        /// </summary>
        private static void ConfigureCheckOutBar(BrowseViewModel browseViewModel)
        {
            if (browseViewModel != null)
            {
                // The UI culture is set before any resource strings below are read.
                OrchestrationService.SetCurrentUICulture();

                browseViewModel.OnCheckOutButtonClicked = () =>
                {
                    AnalyticsService?.AddButtonPressEvent("BrowseCheckOut");
                    // The state stack is unwound and defaults restored before going to the cart,
                    // so a later return to browse starts from the default filters.
                    BrowseState.UnwindBrowseStateSetStack();
                    BrowseState.SetDefaultBrowseStateSet();

                    if (BrowseState.ShowingBrowseMessagePopup)
                    {
                        CloseBrowseMessagePopupUserControl();
                    }
                    
                    ShoppingCartViewFunctions.ViewShoppingCart();
                };

                // Flipping the family resets every filter to its starting value, including page 1
                // and the ToBuy mode, before the whole browse view is rebuilt.
                browseViewModel.OnToggleTitleFamilyButton1Clicked = () =>
                {
                    BrowseState.TitleFamily = BrowseState.TitleFamily == TitleFamily.Movies
                        ? TitleFamily.Games
                        : TitleFamily.Movies;
                    BrowseState.TitleType = TitleType.None;
                    BrowseState.BrowseMode = BrowseViewFilter.ToBuy;
                    BrowseState.BrowseSelectedSort = BrowseSelectedSort.None;
                    BrowseState.Genre = null;
                    BrowseState.Rating = null;
                    BrowseState.Sort = null;
                    BrowseState.PageNumber = 1;
                    BrowseState.BrowsePriceRangeFilter = null;
                    BrowseState.BrowseStudio = null;

                    // Runs after the flip, so the logged value is the family just switched to.
                    AnalyticsService?.AddButtonPressEvent("browse-filter-change", BrowseState.TitleFamily.ToString());

                    ConfigureBrowseView(BrowseFunctions.GetBrowseViewparameters());
                };

                browseViewModel.OnSignInButtonClicked = () =>
                {
                    AnalyticsService?.AddButtonPressEvent("BrowseSignIn");
                    if (BrowseState.ShowingBrowseMessagePopup)
                    {
                        CloseBrowseMessagePopupUserControl();
                    }
                    PersonalizationFunctions.ShowRegularSignInSignUpDialog();
                };

                browseViewModel.OnSignOutButtonClicked = HandleSignOutButtonClicked;

                browseViewModel.OnMyPerksButtonClicked = HandleMyPerksButtonClick;

                // Each command is a new DynamicRoutedCommand registered with its handler every
                // time the bar is configured.
                browseViewModel.BackToAllMoviesCommand =
                    DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), HandleBackToAllMoviesCommand);
                browseViewModel.ViewBraritoPlusMoviesCommand =
                    DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), HandleViewBraritoPlusMoviesCommand);
                browseViewModel.ContinueCommand =
                    DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), HandleContinueCommand);

                string checkOutButtonText = null;
                Style checkOutButtonStyle = null;
                string checkOutButtonCountText = null;
                // Counts 0 when the service or cart is null.
                int rentalCartCount = RentalShoppingCartService?.CurrentRentalShoppingCart?.Count ?? 0;

                // During a pending in-cart promo offer the button becomes a gray "no thanks"
                // button with an empty count.
                if (ShowNoThanks())
                {
                    checkOutButtonStyle = WPFFunctions.GetStyle(GetViewUserControl(), "classic_gray_button_style");
                    checkOutButtonText = Resources.no_thanks_button;
                    checkOutButtonCountText = string.Empty;
                }
                else
                {
                    checkOutButtonStyle = WPFFunctions.GetStyle(GetViewUserControl(), "warm_purple_no_border_button_style");
                    checkOutButtonText = Resources.check_out_button_text;
                    string checkOutFormat = Resources.check_out_button_count;
                    // The count is formatted only when the resource has a {0} placeholder; with
                    // three items, {0} becomes 3. Without the placeholder the count text stays
                    // null, unlike the empty string in the no-thanks branch.
                    if (checkOutFormat.Contains("{0}"))
                    {
                        checkOutButtonCountText = string.Format(checkOutFormat, rentalCartCount);
                    }
                }

                browseViewModel.IsADAAccessible = IsADAMode;
                browseViewModel.CheckOutButtonText = checkOutButtonText;
                browseViewModel.CheckOutButtonCountText = checkOutButtonCountText;
                browseViewModel.CheckOutButtonStyle = checkOutButtonStyle;
                // Hidden in BraritoPlus browse mode, where the Continue button is shown instead.
                browseViewModel.CheckOutButtonVisibility = BrowseFunctions.IsBraritoPlusBrowseMode
                    ? Visibility.Collapsed
                    : Visibility.Visible;

                // Hidden rather than Collapsed, so the button keeps its layout space while never
                // being visible; its text is still kept current.
                browseViewModel.SwitchProductFamilyButton1Visibility = Visibility.Hidden ;
                browseViewModel.SwitchProductFamilyButton1Text = BrowseState.TitleFamily == TitleFamily.Movies
                    ? Resources.games_button_text
                    : Resources.movies_button_text;

                browseViewModel.AddToADACartLabelText = Resources.add_to_cart_ada_label;
                browseViewModel.AddToADACartLabelVisibility = IsADAMode ? Visibility.Visible : Visibility.Collapsed;
                browseViewModel.DontMissYourPerksText = Resources.earn_free_rentals;
                browseViewModel.SignInButtonText = Resources.button_sign_in;
                browseViewModel.SignUpButtonText = Resources.button_sign_up;
                browseViewModel.SignInUpButtonSeparator = Resources.button_sign_in_sign_up_separator;
                browseViewModel.SignInButtonVisibility = (PersonalizationFunctions.IsSignInEnabled)
                     ? Visibility.Visible : Visibility.Collapsed;

                browseViewModel.SignOutButtonText = Resources.sign_out_button;
                // && binds tighter than ||. The button shows when signed in without BraritoPlus
                // redemption, or whenever the bottom BraritoPlus movies button is shown.
                browseViewModel.SignOutButtonVisibility = PersonalizationFunctions.IsSignedIn && !BraritoPlusFunctions.CanShowBraritoPlusRedemption || ShowBottomBraritoPlusMoviesButton() ? Visibility.Visible : Visibility.Collapsed;

                // The ADA sign-out grid needs all three: signed in, redemption showable, and ADA
                // mode.
                browseViewModel.ADABraritoPlusSignOutGridVisibility = PersonalizationFunctions.IsSignedIn && BraritoPlusFunctions.CanShowBraritoPlusRedemption && IsADAMode
                    ? Visibility.Visible : Visibility.Collapsed;

                browseViewModel.MyPerksButtonText = Resources.view_my_perks;
                // For a loyalty-signed-in user exactly one of the two perks buttons shows, chosen
                // by whether redemption can be shown; neither shows when not loyalty-signed-in.
                browseViewModel.MyPerksButtonVisibility = PersonalizationFunctions.IsLoyaltySignedIn && !BraritoPlusFunctions.CanShowBraritoPlusRedemption
                    ? Visibility.Visible : Visibility.Collapsed;
                browseViewModel.MyPerksBraritoPlusButtonVisibility = PersonalizationFunctions.IsLoyaltySignedIn && 
                                                                    BraritoPlusFunctions.CanShowBraritoPlusRedemption
                    ? Visibility.Visible : Visibility.Collapsed;

                browseViewModel.ContinueButtonText = Resources.continue_button;
                browseViewModel.ContinueButtonVisibility = BrowseFunctions.IsBraritoPlusBrowseMode ? Visibility.Visible : Visibility.Collapsed;

                browseViewModel.BackToAllMoviesButtonText = Resources.back_to_all_movies;
                // Back-to-all appears only in BraritoPlus mode and only when the bottom
                // BraritoPlus button is not already offering the way back.
                browseViewModel.BackToAllMoviesButtonVisibility = BrowseFunctions.IsBraritoPlusBrowseMode && !ShowBottomBraritoPlusMoviesButton() ? Visibility.Visible : Visibility.Collapsed;

                browseViewModel.ViewBraritoPlusMoviesButtonText = Resources.view_brarito_plus_movies;
                // Hidden while already in BraritoPlus mode, and also whenever the bottom
                // members-only button takes its place.
                browseViewModel.ViewBraritoPlusMoviesButtonVisibility = (BrowseState.BrowseMode != BrowseViewFilter.BraritoPlus)
                    && BraritoPlusFunctions.CanShowBraritoPlusRedemption && !ShowBottomBraritoPlusMoviesButton() ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private static void HandleSignOutButtonClicked()
        {
            AnalyticsService?.AddButtonPressEvent("BrowseSignOut");
            PersonalizationFunctions.ShowLogoutDialog();
        }

        /// <summary>
        /// The BraritoPlus filter is applied first, and the browse warnings are shown only after
        /// it.
        /// </summary>
        private static void HandleViewBraritoPlusMoviesCommand()
        {
            BaseViewController.ProcessWPFHit();
            AnalyticsService?.AddButtonPressEvent("ViewBraritoPlusMovies");
            HandleFilterButtonClick(new BrowseFilter { ButtonType = BrowseFilterType.BraritoPlus });
            BrowseFunctions.ShowBraritoPlusBrowseWarnings();
        }

        /// <summary>
        /// Works as a toggle. A selected button clears BraritoPlus mode; an unselected or null
        /// model goes to the view-BraritoPlus handler, because the null-conditional comparison is
        /// false for null.
        /// </summary>
        private static void BottomBraritoPlusMoviesButtonModel_OnClicked(CheckMarkButtonModel checkMarkButtonModel)
        {
            BaseViewController.ProcessWPFHit();

            if (checkMarkButtonModel?.IsSelected == true)
            {
                // deselect
                AnalyticsService?.AddButtonPressEvent("ViewBraritoPlusMovies", "Deselect");
                // Only title type, mode, sort and page are reset; genre, rating, price range and
                // studio are kept. The top menu, browse control and filter bar are then rebuilt in
                // that order.
                BrowseState.TitleType = TitleType.None;
                BrowseState.BrowseMode = BrowseViewFilter.Unknown;
                BrowseState.BrowseSelectedSort = BrowseSelectedSort.Unknown;
                BrowseState.PageNumber = 1;
                ConfigureTopMenu();
                ConfigureBrowseControl();
                ConfigureBrowseFilterBar();
            }
            else
            {
                HandleViewBraritoPlusMoviesCommand();
            }
        }

        /// <summary>
        /// Same Clear filter as the Continue command; the two differ only in the analytics event
        /// name.
        /// </summary>
        private static void HandleBackToAllMoviesCommand()
        {
            BaseViewController.ProcessWPFHit();
            AnalyticsService?.AddButtonPressEvent("BrowseBackToAllMovies");
            HandleFilterButtonClick(new BrowseFilter { ButtonType = BrowseFilterType.Clear });
        }

        private static void HandleContinueCommand()
        {
            BaseViewController.ProcessWPFHit();
            AnalyticsService?.AddButtonPressEvent("Continue");
            HandleFilterButtonClick(new BrowseFilter { ButtonType = BrowseFilterType.Clear });
        }

        /// <summary>
        /// Any open browse message popup is closed before the perks screen opens, as the sign-in
        /// and check-out handlers also do.
        /// </summary>
        private static void HandleMyPerksButtonClick()
        {
            AnalyticsService?.AddButtonPressEvent("BrowseMyPerks");
            if (BrowseState.ShowingBrowseMessagePopup)
            {
                CloseBrowseMessagePopupUserControl();
            }
            PersonalizationFunctions.ShowMemberPerks();
        }

        /// <summary>
        /// False when the cart service or cart is null. True only when an in-cart promo offer was
        /// made, neither the free nor the rent-two offer is running, the offer was not cancelled,
        /// and no cart item is sequenced as MovieFirst.
        /// </summary>
        private static bool ShowNoThanks()
        {
            var result = false;
            if (RentalShoppingCartService != null)
            {
                IRentalShoppingCart rentalShoppingCart = RentalShoppingCartService.CurrentRentalShoppingCart;
                if (rentalShoppingCart != null)
                {
                    // In cart promo offer, but not yet done
                    result = rentalShoppingCart.InCartPromoOfferMade &&
                             !PromotionService.Instance.IsFreeInCartOfferRunning &&
                             !PromotionService.Instance.IsRentTwoInCartOfferRunning &&
                             !rentalShoppingCart.InCartPromoOfferCancel &&
                             // No item in the cart is sequenced as the first movie
                             !rentalShoppingCart.TitleItems.Any(x => x.Sequence == RentalShoppingCartItemSequence.MovieFirst);
                }
            }

            return result;
        }

        /// <summary>
        /// Fetches the current view model and view control and hands both to the two-argument
        /// overload.
        /// </summary>
        private static void ConfigureBrowseFilterBar()
        {
            var browseViewModel = GetViewModel<BrowseViewModel>();
            ConfigureBrowseFilterBar(GetViewUserControl(), browseViewModel);
        }
    }
}
