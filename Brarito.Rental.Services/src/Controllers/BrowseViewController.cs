/*
 * Builds and drives the kiosk's browse screen from the shared session browse state.
 * ConfigureBrowseView creates a fresh BrowseViewModel, fills each sub-model, assigns it as the
 * view's DataContext and starts the idle timer. Each top-menu or filter-button handler first
 * changes fields on BrowseState, usually resetting PageNumber to 1, and then rebuilds the affected
 * sub-models so the screen shows the new filter. A single static delegate field holds the
 * shopping-cart change subscription; ConfigureShoppingCartChangeHandler sets it and
 * CleanupBrowseView removes it, so the two must stay paired. CacheProductImages preloads product
 * images for two product listings and does not touch the view.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.Browse;
using Brarito.Rental.Model.Cart;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.Environment;
using Brarito.Rental.Model.Host;
using Brarito.Rental.Model.KioskClientService.Subscriptions;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.ProductLocation;
using Brarito.Rental.Model.Rental;
using Brarito.Rental.Model.Session;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.Model.ViewManager;
using Brarito.Rental.Services.Configuration;
using Brarito.Rental.Services.Extensions;
using Brarito.Rental.Services.KioskProduct;
using Brarito.Rental.Services.Mixer;
using Brarito.Rental.Services.Session;
using Brarito.Rental.Services.TouchTunesService;
using Brarito.Rental.Services.ViewParameters;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Models.Generic;
using Brarito.Rental.UI.Models.View_User_Controls;
using Brarito.Rental.UI.Models.View_User_Controls.Search_View_Controls;
using Brarito.Rental.UI.Properties;
using Brarito.Rental.UI.Security;
using Brarito.Rental.UI.Views;
using Brarito.Rental.UI.Views.Browse_View;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Brarito.Rental.Services.Controllers
{
    /// <summary>
    /// The BrowseViewController class.
    /// </summary>
    public partial class BrowseViewController : BaseViewController
    {
        /// <summary>
        /// The name the view is shown by.
        /// </summary>
        public const string ViewName = "browse_view";

        #region Private Members

        /// <summary>
        /// Requests bitmap images for every product in two listings, all available-not-owned titles
        /// and then for-sale-only titles, both sorted oldest release first. The returned images are
        /// discarded, so the calls are made only for their side effect. A product present in both
        /// listings is requested twice.
        /// </summary>
        public static void CacheProductImages()
        {
            // Starts as an empty list so that, when no data service is registered, both loops
            // below run zero times instead of failing on null.
            var products = new List<IKioskProduct>();
            IDataService dataService = ServiceLocator.Instance.GetService<IDataService>();

            if (dataService != null)
            {
                dataService.GetProducts(BrowseViewFilter.AvailableNotOwned, //All Available
                                          TitleFamily.Undefined,
                                          TitleType.Undefined,
                                          BrowseSort.OldestRelease,
                                          null,
                                          null,
                                          null,
                                          null,
                                          false,
                                          null,
                                          null,
                                          out products);
            }

            foreach (var product in products)
            {
                OrchestrationService.GetProductBitmapImage(product);
            }

            if (dataService != null)
            {
                // The out parameter replaces the first listing, so the loop below only sees the
                // for-sale-only products.
                dataService.GetProducts(BrowseViewFilter.ForSaleOnly,
                                          TitleFamily.Undefined,
                                          TitleType.Undefined,
                                          BrowseSort.OldestRelease,
                                          null,
                                          null,
                                          null,
                                          null,
                                          false,
                                          null,
                                          null,
                                          out products);
            }

            foreach (var product in products)
            {
                OrchestrationService.GetProductBitmapImage(product);
            }
        }

        /// <summary>
        /// Does nothing when no view user control is found. Otherwise it builds a new
        /// BrowseViewModel on every call, so any earlier model and its sub-models are dropped. Menu
        /// and filter handlers call this again after a product-family change.
        /// </summary>
        public static void ConfigureBrowseView(BrowseViewParameters parameters)
        {
            FrameworkElement viewUserControl = GetViewUserControl();

            if (viewUserControl != null)
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();

                BrowseViewModel browseViewModel = new BrowseViewModel();
                ConfigureBrowseControl(browseViewModel);
                // Logs the time spent building the browse control alone, measured from the
                // stopwatch start; the total for the whole method is logged at the end.
                LogHelper.Instance.Log("ConfigureBrowseView ConfigureBrowseControl stopwatch: {0}", sw.Elapsed);
                ConfigureMiniCartControl(browseViewModel);
                // Safe to repeat on each call because the handler guards against subscribing
                // twice.
                ConfigureShoppingCartChangeHandler();
                ConfigureTopMenu(browseViewModel);
                ConfigureBrowseFilterBar(viewUserControl, browseViewModel);
                ConfigureCheckOutBar(browseViewModel);
                ConfigureBrowseMessagePopupUserControl(browseViewModel);
                ConfigureBrowseBraritoPlusTooltipUserControl(browseViewModel);
                ConfigureTTS(browseViewModel);
                // Assigned only after every sub-model is filled, so bindings first see a complete
                // model.
                viewUserControl.DataContext = browseViewModel;
                // Makes WPF re-evaluate CanExecute on commands, since the new DataContext can
                // change which buttons are enabled.
                CommandManager.InvalidateRequerySuggested();

                //Start the idle timer
                var idleTimer = IdleTimerService?.GetIdleTimer("idle_timer");
                if (idleTimer != null)
                {
                    idleTimer.Start();
                }
                sw.Stop();
                LogHelper.Instance.Log("ConfigureBrowseView stopwatch: {0}", sw.Elapsed);
            }
        }

        /// <summary>
        /// The null check on the stored delegate keeps one subscription even though
        /// ConfigureBrowseView runs many times. After CleanupBrowseView clears the field, the next
        /// call subscribes again.
        /// </summary>
        private static void ConfigureShoppingCartChangeHandler()
        {
            if (ShoppingCartChangeEventHandler == null)
            {
                ShoppingCartChangeEventHandler = CurrentRentalShoppingCart_OnChange;
                RentalShoppingCartService.CurrentRentalShoppingCart.OnChange += ShoppingCartChangeEventHandler;
            }
        }

        /// <summary>
        /// Removes the cart subscription made by ConfigureShoppingCartChangeHandler. The field is
        /// cleared in finally even if removal throws, so the next configure call can re-subscribe.
        /// If the service or cart is null, the field is left set and no new subscription will be
        /// added later.
        /// </summary>
        public static void CleanupBrowseView()
        {
            var currentCart = RentalShoppingCartService?.CurrentRentalShoppingCart;
            if (currentCart != null && ShoppingCartChangeEventHandler != null)
            {
                try { currentCart.OnChange -= ShoppingCartChangeEventHandler; }
                catch { }
                finally { ShoppingCartChangeEventHandler = null; }
            }
        }

        #endregion

        #region TopMenuModel

        //Delegate that stores a RentalShoppingCartService.CurrentRentalShoppingCart.OnChange event.
        private static RentalShoppingCartChanged ShoppingCartChangeEventHandler;

        /// <summary>
        /// Parameterless overload for handlers: rebuilds the top menu on the view model currently
        /// bound to the view.
        /// </summary>
        private static void ConfigureTopMenu()
        {
            ConfigureTopMenu(GetViewModel<BrowseViewModel>());
        }

        /// <summary>
        /// Replaces BrowseTopMenuModel with a newly built model each time, so buttons and texts
        /// always reflect the current ADA, title-marketing and BrowseState values. Nothing happens
        /// when the view model is null.
        /// </summary>
        private static void ConfigureTopMenu(BrowseViewModel browseViewModel)
        {
            if (browseViewModel != null)
            {
                // Runs before any Resources text below is read.
                OrchestrationService.SetCurrentUICulture();

                TopMenuModel topMenuModel = new TopMenuModel();

                // In ADA or title-marketing mode the menu gets no buttons, only background and
                // text.
                if (!IsADAMode && !InTitleMarketingMode)
                {
                    CreateMenuButtons(topMenuModel);
                }

                // The nested choice works like this: in ADA mode, the Brarito Plus background
                // style is used when in Brarito Plus browse mode and the normal browse background
                // otherwise; outside ADA mode the white background is always used.
                topMenuModel.MenuBackgroundStyle = WPFFunctions.GetStyle(GetViewUserControl(), IsADAMode ? BrowseFunctions.IsBraritoPlusBrowseMode ? "browse_top_menu_brarito_plus_background_style" : "browse_top_menu_background_style" : "browse_top_menu_white_background_style");
                // Cleared first, so only the ADA branch below ever sets text. Title-marketing mode
                // outside ADA leaves it null.
                topMenuModel.MenuBackgroundText = null;

                if (IsADAMode || InTitleMarketingMode)
                {
                    if (IsADAMode)
                    {
                        if (BrowseFunctions.IsBraritoPlusBrowseMode)
                        {
                            // The tier-specific unavailable message is the fallback used when no
                            // free one-night rental is available.
                            var tooltipText = (BraritoPlusFunctions.BraritoPlusSubscriptionTier == BraritoPlusSubscriptionTier.Tier1) ? Resources.brarito_plus_ada_cart_unavailable_tier1_message_text : Resources.brarito_plus_ada_cart_unavailable_tier2_message_text;
                            // With a free one-night rental available, the text says selected if
                            // the cart already holds that rental, otherwise empty or full
                            // depending on whether more products can be added. A null service or
                            // cart counts as not selected.
                            topMenuModel.MenuBackgroundText = (BraritoPlusFunctions.IsFreeOneNightRentalAvailable) ? (RentalShoppingCartService?.CurrentRentalShoppingCart?.HasBraritoPlusFreeOneNightRentalSelected == true ? Resources.brarito_plus_mini_cart_title_selected : (BrowseFunctions.CanAddProductToCart ? Resources.brarito_plus_ada_cart_empty_message_text : Resources.brarito_plus_ada_cart_full_message_text)) : tooltipText;
                        }
                        else
                        {
                            // Any family other than Game shows the movies label.
                            topMenuModel.MenuBackgroundText = (BrowseState.TitleFamily == TitleFamily.Game) ? Resources.browse_family_games : Resources.browse_family_movies;
                        }

                        topMenuModel.MenuTextStyle = WPFFunctions.GetStyle(GetViewUserControl(), BrowseFunctions.IsBraritoPlusBrowseMode ? "browse_top_menu_text_ada_brarito_plus_style" : "browse_top_menu_text_ada_style");
                    }
                }
                else if (Configuration.Configuration.Instance.KioskSession.Browse.ShowTopFilterButtons &&
                         !IsADAMode &&
                         BrowseState.BrowseSelectedSort == BrowseSelectedSort.AlphabeticalAscending)
                {
                    topMenuModel.AZMenuBackgroundVisibility = Visibility.Visible;
                    // The Spanish culture gets a right margin of 187 instead of 161, so 26 units
                    // more.
                    topMenuModel.AZMenuBorderMargin = (OrchestrationService.IsCultureSpanish()) ? new Thickness(40, 24, 187, 0) : new Thickness(40, 24, 161, 0);
                    topMenuModel.AZMenuText = Resources.az_menu_text;
                    topMenuModel.AZFiltersMessageText = Resources.az_filters_message_text;
                }

                // The logo shows only in ADA mode while in Brarito Plus browse mode.
                topMenuModel.BraritoPlusLogoVisiblity = (IsADAMode && BrowseFunctions.IsBraritoPlusBrowseMode) ? Visibility.Visible : Visibility.Collapsed;
                // The handler is attached to the new model; the model it replaces is no longer
                // bound.
                topMenuModel.OnBrowseMenuButtonClicked += HandleBrowseMenuButtonClick;
                browseViewModel.BrowseTopMenuModel = topMenuModel;
            }
        }

        /// <summary>
        /// Read from the session singleton on each access rather than cached, so every handler sees
        /// the session's current state.
        /// </summary>
        private static IBrowseState BrowseState
        {
            get { return Brarito.Rental.Services.Session.Session.Instance.BrowseState; }
        }

        /// <summary>
        /// Handles genre, product-family and sign-out buttons. It updates BrowseState, refreshes
        /// the view, and then recomputes the selection flags on the current menu buttons. A null
        /// button changes nothing.
        /// </summary>
        private static void HandleBrowseMenuButtonClick(BrowseMenuButton browseMenuButton)
        {
            if (browseMenuButton != null)
            {
                // The alphabetical group is cleared for any button press, sign-out included.
                BrowseState.SelectedAlphaGroupName = null;

                BrowseProductFamilyMenuButton browseProductFamilyMenuButton = browseMenuButton as BrowseProductFamilyMenuButton;
                BrowseGenreMenuButton browseGenreMenuButton = browseMenuButton as BrowseGenreMenuButton;

                if (browseGenreMenuButton != null)
                {
                    BrowseState.PageNumber = 1;
                    // A second press on the already active genre clears it, but only when the
                    // button allows deselection; otherwise the same genre is simply set again.
                    if (browseGenreMenuButton.FilterValue == BrowseState.Genre && browseGenreMenuButton.IsDeselectable)
                    {
                        //This button is selected and the user clicked on the button so we need to clear this filter.
                        BrowseState.Genre = null;
                        AnalyticsService?.AddButtonPressEvent("browse-filter-change",
                                                    string.Format($"{browseGenreMenuButton.Text},DESELECT"));
                    }
                    else
                    {
                        BrowseState.Genre = browseGenreMenuButton.FilterValue;
                        AnalyticsService?.AddButtonPressEvent("browse-filter-change",
                                                    browseGenreMenuButton.Text);
                    }

                    // A genre change rebuilds only the browse control (and the mini cart in ADA
                    // mode), not the whole view.
                    ConfigureBrowseControl();
                    if (IsADAMode)
                    {
                        ConfigureMiniCartControl();
                    }
                }
                else if (browseProductFamilyMenuButton != null)
                {
                    AnalyticsService?.AddButtonPressEvent("browse-filter-change", browseProductFamilyMenuButton.Text);
                    // Switching family resets type, page, price range, studio and genre, so no
                    // filter from the previous family carries over.
                    BrowseState.TitleFamily = browseProductFamilyMenuButton.FilterValue;
                    BrowseState.TitleType = TitleType.Undefined;
                    BrowseState.PageNumber = 1;
                    BrowseState.BrowsePriceRangeFilter = null;
                    BrowseState.BrowseStudio = null;
                    BrowseState.Genre = null;
                    if (BrowseState.TitleFamily == TitleFamily.Game)
                    {
                        // For games, any of these movie-style sorts switches to browse-rank
                        // sorting over rentals only. Otherwise the mode moves on: for-sale-only
                        // goes to rentals only, rentals only goes to Rank over
                        // available-not-owned, and any other mode goes to rentals only.
                        if (BrowseState.BrowseSelectedSort == BrowseSelectedSort.BrowseRank
                            || BrowseState.BrowseSelectedSort == BrowseSelectedSort.OldestRelease
                            || BrowseState.BrowseSelectedSort == BrowseSelectedSort.AlphabeticalAscending
                            || BrowseState.BrowseSelectedSort == BrowseSelectedSort.LowToHighPrice
                            || BrowseState.BrowseSelectedSort == BrowseSelectedSort.NewestRelease
                            || BrowseState.BrowseSelectedSort == BrowseSelectedSort.HasBrariToPlusAvailabilityDescendingWithUsedRank
                            || BrowseState.BrowseSelectedSort == BrowseSelectedSort.HasBrariToPlusAvailabilityAscendingWithUsedRankAndBrowseRank)
                        {
                            BrowseState.BrowseSelectedSort = BrowseSelectedSort.WithBrowseRank;
                            BrowseState.BrowseMode = BrowseViewFilter.RentalsOnly;
                        }
                        else if (BrowseState.BrowseMode == BrowseViewFilter.ForSaleOnly)
                        {
                            BrowseState.BrowseSelectedSort = BrowseSelectedSort.WithBrowseRank;
                            BrowseState.BrowseMode = BrowseViewFilter.RentalsOnly;
                        }
                        else if (BrowseState.BrowseMode == BrowseViewFilter.RentalsOnly)
                        {
                            BrowseState.BrowseSelectedSort = BrowseSelectedSort.Rank;
                            BrowseState.BrowseMode = BrowseViewFilter.AvailableNotOwned;
                        }
                        else
                        {
                            BrowseState.BrowseSelectedSort = BrowseSelectedSort.WithBrowseRank;
                            BrowseState.BrowseMode = BrowseViewFilter.RentalsOnly;
                        }
                    }
                    else
                    {
                        // For movies, a game-only or rating sort falls back to Rank and the browse
                        // mode stays as it was. Any other sort outside rentals-only mode is left
                        // unchanged.
                        if (BrowseState.BrowseSelectedSort == BrowseSelectedSort.GameTrending
                            || BrowseState.BrowseSelectedSort == BrowseSelectedSort.GameExclusive
                            || BrowseState.BrowseSelectedSort == BrowseSelectedSort.GameValue
                            || BrowseState.BrowseSelectedSort == BrowseSelectedSort.GameAdult
                            || BrowseState.BrowseSelectedSort == BrowseSelectedSort.GameFoodForThought
                            || BrowseState.BrowseSelectedSort == BrowseSelectedSort.NewestGames
                            || BrowseState.BrowseSelectedSort == BrowseSelectedSort.GameFamily
                            || BrowseState.BrowseSelectedSort == BrowseSelectedSort.RatingAscending
                            || BrowseState.BrowseSelectedSort == BrowseSelectedSort.RatingDescending)
                        {
                            BrowseState.BrowseSelectedSort = BrowseSelectedSort.Rank;
                        }
                        else if (BrowseState.BrowseMode == BrowseViewFilter.RentalsOnly)
                        {
                            // In rentals-only mode, the mode is kept when used movies can be sold;
                            // otherwise it is widened to available-not-owned with Rank sort.
                            if (OrchestrationService.GetCanSellUsedMovies())
                            {
                                BrowseState.BrowseSelectedSort = BrowseSelectedSort.WithBrowseRank;
                                BrowseState.BrowseMode = BrowseViewFilter.RentalsOnly;
                            }
                            else
                            {
                                BrowseState.BrowseSelectedSort = BrowseSelectedSort.Rank;
                                BrowseState.BrowseMode = BrowseViewFilter.AvailableNotOwned;
                            }
                        }
                    }

                    // A family change rebuilds the whole view, not just the browse control.
                    ConfigureBrowseView(BrowseFunctions.GetBrowseViewparameters());
                }
                else if (browseMenuButton is SignOutMenuButton)
                {
                    HandleSignOutButtonClicked();
                }

                var browseViewModel = GetViewModel<BrowseViewModel>();
                if (browseViewModel?.BrowseTopMenuModel?.MenuButtons != null)
                {
                    foreach (var menuButton in browseViewModel.BrowseTopMenuModel.MenuButtons)
                    {
                        // Family and sign-out buttons are never shown as selected.
                        if (menuButton is BrowseProductFamilyMenuButton || menuButton is SignOutMenuButton)
                        {
                            menuButton.IsSelected = false;
                        }
                        else
                        {
                            var browseGenreButton = menuButton as BrowseGenreMenuButton;

                            // A genre button is selected when it was the one clicked. After a
                            // Movie or Game family click, the genre button with a null filter
                            // value is selected. Example: clicking the Game family selects the
                            // null-filter genre button and leaves all other genre buttons
                            // deselected.
                            menuButton.IsSelected =
                                (browseMenuButton == menuButton)
                                || (browseProductFamilyMenuButton != null
                                    && browseProductFamilyMenuButton.FilterValue == TitleFamily.Movie
                                    && browseGenreButton != null
                                    && browseGenreButton.FilterValue == null)
                                || (browseProductFamilyMenuButton != null
                                    && browseProductFamilyMenuButton.FilterValue == TitleFamily.Game
                                    && browseGenreButton != null
                                    && browseGenreButton.FilterValue == null);
                        }
                    }
                }
                // Rebuilds the top menu from the updated BrowseState after the flags above are
                // set.
                ConfigureTopMenu();
                UpdateQuitButtonsText();
            }
        }

        /// <summary>
        /// The checkmark state decides the action: when selected, the genre filter is cleared and
        /// the page reset; when not selected, the genre popup is opened and the state is left to
        /// it.
        /// </summary>
        private static void GenreSelectionPopupButtonModel_OnClicked(CheckMarkButtonModel checkMarkButtonModel)
        {
            // Called first in each filter handler, before any state change or analytics event.
            ProcessWPFHit();

            if (checkMarkButtonModel?.IsSelected == true)
            {
                AnalyticsService?.AddButtonPressEvent("BrowseGenreSelectionPopup", "Deselect");
                BrowseState.Genre = null;
                BrowseState.PageNumber = 1;
                ConfigureTopMenu();
                ConfigureBrowseControl();
                ConfigureBrowseFilterBar();
            }
            else
            {
                AnalyticsService?.AddButtonPressEvent("BrowseGenreSelectionPopup");
                OrchestrationService.ViewShow("genre_selection_popup_view");
            }
        }

        /// <summary>
        /// Same toggle pattern as the genre button, applied to the rating filter and the rating
        /// popup.
        /// </summary>
        private static void RatingSelectionPopupButtonModel_OnClicked(CheckMarkButtonModel checkMarkButtonModel)
        {
            ProcessWPFHit();

            if (checkMarkButtonModel?.IsSelected == true)
            {
                AnalyticsService?.AddButtonPressEvent("BrowseRatingSelectionPopup", "Deselect");
                BrowseState.Rating = null;
                BrowseState.PageNumber = 1;
                ConfigureTopMenu();
                ConfigureBrowseControl();
                ConfigureBrowseFilterBar();
            }
            else
            {
                AnalyticsService?.AddButtonPressEvent("BrowseRatingSelectionPopup");
                OrchestrationService.ViewShow("rating_selection_popup_view");
            }
        }

        /// <summary>
        /// Deselecting clears the format and returns to Rank sort. Selecting opens the format
        /// popup.
        /// </summary>
        private static void FormatSelectionPopupButtonModel_OnClicked(CheckMarkButtonModel checkMarkButtonModel)
        {
            ProcessWPFHit();

            if (checkMarkButtonModel?.IsSelected == true)
            {
                AnalyticsService?.AddButtonPressEvent("BrowseFormat", "Deselect");
                BrowseState.TitleType = TitleType.Undefined;
                //don't clear the filter if the user is currently filtering by "for sale" (browseMode = 3). Stays in for sale.
                BrowseState.BrowseMode = BrowseState.BrowseMode == BrowseViewFilter.ForSale ? BrowseViewFilter.ForSale : BrowseViewFilter.AvailableNotOwned;
                BrowseState.BrowseSelectedSort = BrowseSelectedSort.Rank;
                BrowseState.PageNumber = 1;

                ConfigureTopMenu();
                ConfigureBrowseControl();
                ConfigureBrowseFilterBar();
            }
            else
            {
                AnalyticsService?.AddButtonPressEvent("BrowseFormat");
                OrchestrationService.ViewShow("format_filter_popup_view");
            }
        }

        /// <summary>
        /// Shows the chosen format on the filter button. Blu-ray and digital code labels are
        /// upper-cased; Undefined and any unlisted type show the default button text.
        /// </summary>
        private static string GetFormatSelectionPopupButtonText()
        {
            switch (BrowseState.TitleType)
            {
                case TitleType.DVD:
                    return Resources.dvd;
                case TitleType.BluRay:
                    return Resources.blu_ray.ToUpper();
                case TitleType.FourKBluRay:
                    return Resources.four_k_uhd;
                case TitleType.DigitalCode:
                    return Resources.digital_code.ToUpper();
                default:
                    return Resources.format_selection_popup_button_text;
            }
        }

        /// <summary>
        /// Selecting shows promoted titles sorted newly discounted first. Deselecting returns to
        /// Rank sort. Both paths clear the format and reset to page 1.
        /// </summary>
        private static void DealsFilterButtonModel_OnClicked(CheckMarkButtonModel checkMarkButtonModel)
        {
            ProcessWPFHit();

            if (checkMarkButtonModel?.IsSelected == true)
            {
                AnalyticsService?.AddButtonPressEvent("browse-filter-change", "browse-filter-family,Deals,Deselect");
                //don't clear the filter if the user is currently filtering by "for sale" (browseMode = 3). Stays in for sale.
                BrowseState.BrowseMode = BrowseState.BrowseMode == BrowseViewFilter.ForSale ? BrowseViewFilter.ForSale : BrowseViewFilter.AvailableNotOwned;
                BrowseState.BrowseSelectedSort = BrowseSelectedSort.Rank;
            }
            else
            {
                AnalyticsService?.AddButtonPressEvent("browse-filter-change", "browse-filter-family,Deals");
                BrowseState.BrowseMode = BrowseViewFilter.HasPromotion;
                BrowseState.BrowseSelectedSort = BrowseSelectedSort.NewlyDiscounted;
            }

            BrowseState.TitleType = TitleType.Undefined;
            BrowseState.PageNumber = 1;
            ConfigureTopMenu();
            ConfigureBrowseControl();
            ConfigureBrowseFilterBar();
        }

        /// <summary>
        /// Selecting sets rentals only with browse-rank sorting; deselecting returns to Rank.
        /// Format and page are reset either way.
        /// </summary>
        private static void ToBuyFilterButtonModel_OnClicked(CheckMarkButtonModel checkMarkButtonModel)
        {
            ProcessWPFHit();

            if (checkMarkButtonModel?.IsSelected == true)
            {
                AnalyticsService?.AddButtonPressEvent("browse-filter-change", "browse-filter-family,for-sale,Deselect");
                //don't clear the filter if the user is currently filtering by "for sale" (browseMode = 3). Stays in for sale.
                BrowseState.BrowseMode = BrowseState.BrowseMode == BrowseViewFilter.ForSale ? BrowseViewFilter.ForSale : BrowseViewFilter.AvailableNotOwned;
                BrowseState.BrowseSelectedSort = BrowseSelectedSort.Rank;
            }
            else
            {
                AnalyticsService?.AddButtonPressEvent("browse-filter-change", "browse-filter-family,for-sale");
                BrowseState.BrowseMode = BrowseViewFilter.RentalsOnly;
                BrowseState.BrowseSelectedSort = BrowseSelectedSort.WithBrowseRank;
            }

            BrowseState.TitleType = TitleType.Undefined;
            BrowseState.PageNumber = 1;
            ConfigureTopMenu();
            ConfigureBrowseControl();
            ConfigureBrowseFilterBar();
        }

        /// <summary>
        /// An explicit sort from the sort popup wins only when its button is shown, a sort is
        /// stored and the A-Z sort is not active. Otherwise the sort is derived from the selected
        /// sort and browse mode together.
        /// </summary>
        public static BrowseSort GetBrowseSort()
        {
            if (ShowSortSelectionPopupButton() && BrowseState.Sort != null && BrowseState.BrowseSelectedSort != BrowseSelectedSort.AlphabeticalAscending)
            {
                return BrowseState.Sort.Value;
            }
            return BrowseState.BrowseSelectedSort.ConvertToBrowseSort(BrowseState.BrowseMode);
        }

        /// <summary>
        /// Any sort not listed here shows the default popup button text.
        /// </summary>
        private static string GetSortSelectionPopupButtonText(BrowseSort sort)
        {
            switch (sort)
            {
                case BrowseSort.TitleAscending:
                    return Resources.sort_alpha;
                case BrowseSort.OldestRelease:
                    return Resources.sort_oldest;
                case BrowseSort.Popularity:
                    return Resources.sort_trending;
                case BrowseSort.Price:
                    return Resources.sort_price;
                case BrowseSort.ReleaseDateDescending:
                    return Resources.sort_newest;
                default:
                    return Resources.sort_selection_popup_button_text;
            }
        }

        /// <summary>
        /// Unlike the other filter buttons there is no deselect path; every press opens the sort
        /// popup.
        /// </summary>
        private static void SortSelectionPopupButtonModel_OnClicked(CheckMarkButtonModel checkMarkButtonModel)
        {
            ProcessWPFHit();
            AnalyticsService?.AddButtonPressEvent("BrowseSortSelectionPopup");
            OrchestrationService.ViewShow("sort_selection_popup_view");
        }

        /// <summary>
        /// Toggles alphabetical ascending against Rank. Either way it resets format, genre, rating,
        /// alpha group and page.
        /// </summary>
        private static void TopMenuModel_OnAZButtonClicked()
        {
            ProcessWPFHit();

            if (BrowseState.BrowseSelectedSort == BrowseSelectedSort.AlphabeticalAscending)
            {
                AnalyticsService?.AddButtonPressEvent("browse-filter-change", "browse-filter-family,alpha,Deselect");
                BrowseState.BrowseSelectedSort = BrowseSelectedSort.Rank;
            }
            else
            {
                AnalyticsService?.AddButtonPressEvent("browse-filter-change", "browse-filter-family,alpha");
                BrowseState.BrowseSelectedSort = BrowseSelectedSort.AlphabeticalAscending;
            }

            BrowseState.TitleType = TitleType.Undefined;
            BrowseState.BrowseMode = BrowseState.BrowseMode == BrowseViewFilter.ForSale ? BrowseViewFilter.ForSale : BrowseViewFilter.AvailableNotOwned;
            BrowseState.Genre = null;
            BrowseState.Rating = null;
            // Clearing the popup sort makes GetBrowseSort use the selected sort, so the A-Z toggle
            // takes effect.
            BrowseState.Sort = null;
            BrowseState.SelectedAlphaGroupName = null;
            BrowseState.PageNumber = 1;
            ConfigureTopMenu();
            ConfigureBrowseControl();
            ConfigureBrowseFilterBar();
        }

        #endregion
    }
}
