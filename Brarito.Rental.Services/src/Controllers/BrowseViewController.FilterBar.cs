/*
 * Builds and wires the filter bar on the browse screen: its home, quit, back, format, price-range
 * and per-filter buttons, and the checks that decide which filter buttons show on the top or
 * bottom bar. ConfigureBrowseFilterBar reads the shared BrowseState, sign-in status and kiosk
 * configuration into a new FilterBarModel and hooks its events. Those events change BrowseState
 * and then rebuild the browse control, top menu, filter bar, mini cart and checkout bar, in that
 * order. The quit handler either resets browsing to its default state or ends the session, asking
 * first through a popup when the user is signed in or the cart holds items.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Browse;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Session;
using Brarito.Rental.UI;
using Brarito.Rental.UI.Extensions;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Proxy.ComponentModel;
using Brarito.Rental.UI.Security;
using Brarito.Rental.UI.Views;
using Brarito.Rental.UI.Views.Controls;
using System;
using System.Collections.Generic;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Brarito.Core;
using AnalyticsService = Brarito.Rental.Services.Session.AnalyticsService;
using ProductAvailability = Brarito.Rental.Model.ProductAvailability;
using BraritoPlusFunctions = Brarito.Rental.Services.Controllers.BraritoPlusFunctions;
using IRentalShoppingCartService = Brarito.Rental.Model.ShoppingCart.IRentalShoppingCartService;

namespace Brarito.Rental.Services.Controllers
{
    public partial class BrowseViewController : BaseViewController
    {
        #region Configure functions
        private static void ConfigureBrowseFilterBar(FrameworkElement browseViewUserControl, BrowseViewModel browseViewModel)
        {
            // A null model returns before any model is built or any event is hooked, so the view
            // keeps whatever filter bar it already had.
            if (browseViewModel == null)
                return;

            // Runs before any resource string below is read.
            OrchestrationService.SetCurrentUICulture();

            FilterBarModel filterBarModel = new FilterBarModel(); 

            // Start over and home share one handler, which picks home or quit behaviour itself
            // from the current browse state.
            filterBarModel.OnStartOverButtonClicked += FilterBarModel_OnQuitButtonsClicked;
            filterBarModel.OnBackButtonClicked += delegate
            {
                // The state set is popped first; only then can the code tell whether the previous
                // level was a browse view.
                AnalyticsService?.AddButtonPressEvent("BrowseBack");

                // Pops the current browse state set.
                BrowseState?.PopBrowseStateSet();

                // If we're not going to go back into that browse state, then show the view we're going to.
                if (BrowseState.IsNonBrowseView)
                {
                    // Pop it once more
                    BrowseState?.PopBrowseStateSet();
                    IViewService viewService = Core.ServiceLocator.Instance.GetService<IViewService>();
                    viewService?.GoBackSafe("back_buton_press");
                    viewService?.Show();
                }
                else
                {
                    // Still inside browse: the previous state is now current, so each part of the
                    // screen is rebuilt from it, and command states are requeried last so enabled
                    // buttons match the new state.
                    UpdateDisplayProductModels(browseViewModel.BrowseProductControlModel.BrowseItems);
                    ConfigureBrowseControl();
                    ConfigureTopMenu(browseViewModel);
                    ConfigureBrowseFilterBar();
                    ConfigureMiniCartControl(browseViewModel);
                    ConfigureCheckOutBar(browseViewModel);
                    CommandManager.InvalidateRequerySuggested();
                }
            };
            filterBarModel.OnHomeButtonClicked += FilterBarModel_OnQuitButtonsClicked;
            filterBarModel.OnFormatFilterButtonClicked += delegate
            {
                // Pressing format while one of the New or Top Rentals sorts is active clears the
                // sort instead of opening the popup; in ADA mode the popup always opens.
                if (!IsADAMode && (BrowseState.BrowseSelectedSort == BrowseSelectedSort.New || BrowseState.BrowseSelectedSort == BrowseSelectedSort.New4k || BrowseState.BrowseSelectedSort == BrowseSelectedSort.TopRentals || BrowseState.BrowseSelectedSort == BrowseSelectedSort.TopRentals4k))
                {
                    AnalyticsService?.AddButtonPressEvent("BrowseFormat", "Deselect");
                    BrowseState.TitleType = TitleType.None;
                    BrowseState.BrowseSelectedSort = BrowseSelectedSort.None;
                    // Brarito Plus mode survives the reset; any other browse mode falls back to
                    // None.
                    BrowseState.BrowseMode = (BrowseState.BrowseMode == BrowseViewFilter.BraritoPlus) ? BrowseViewFilter.BraritoPlus : BrowseViewFilter.None;
                    // The reset goes back to page 1 with no format, price range or studio, and the
                    // model's price selection is cleared too so the bar does not keep showing the
                    // old range.
                    BrowseState.PageNumber = 1;
                    BrowseState.BrowsePriceRangeFilter = null;
                    BrowseState.BrowseStudio = null;
                    if( browseViewModel != null)
                        browseViewModel.BrowseFilterBarModel.SelectedPriceRange = null;
                    ConfigureBrowseControl();
                    ConfigureTopMenu(browseViewModel);
                    ConfigureBrowseFilterBar();
                    ConfigureMiniCartControl(browseViewModel);
                    ConfigureCheckOutBar(browseViewModel);
                    CommandManager.InvalidateRequerySuggested();
                }
                else
                {
                    AnalyticsService?.AddButtonPressEvent("BrowseFormat");
                    OrchestrationService.ViewShow("format_filter_popup_view");
                }
            };
            filterBarModel.OnPriceRangeFilterButtonClicked += delegate
            {
                ShowPriceFilterDialog();
            };

            // Both button texts read HOME when the browse state differs from its default and QUIT
            // otherwise; for example, page 2 with everything else unchanged gives HOME.
            filterBarModel.HomeButtonText = ShowHomeButton() ? Brarito.Rental.UI.Properties.Resources.home_button.ToUpper() : Brarito.Rental.UI.Properties.Resources.quit_button.ToUpper();
            // Home is visible only to signed-in users and start over only to guests, and both hide
            // in title marketing mode, so at most one of the two shows.
            filterBarModel.HomeButtonVisibility = (!PersonalizationFunctions.IsSignedIn || InTitleMarketingMode) ? Visibility.Collapsed : Visibility.Visible;

            filterBarModel.StartOverButtonVisibility = (PersonalizationFunctions.IsSignedIn || InTitleMarketingMode) ? Visibility.Collapsed : Visibility.Visible;
            filterBarModel.StartOverButtonText = ShowHomeButton() ? Brarito.Rental.UI.Properties.Resources.home_button.ToUpper() : Brarito.Rental.UI.Properties.Resources.quit_button.ToUpper();

            // Hidden, not Collapsed, keeps the back button's layout space in WPF while it is
            // invisible.
            filterBarModel.BackButtonVisibility = Visibility.Hidden;
            filterBarModel.BackButtonText = Brarito.Rental.UI.Properties.Resources.back_button.ToUpper();

            // The selected and unselected styles come from the control returned by
            // GetViewUserControl, not from the browseViewUserControl parameter.
            CheckMarkButtonModel checkMarkButtonModel = new CheckMarkButtonModel(WPFFunctions.GetStyle(BaseViewController.GetViewUserControl(), "button_selectable_small_unselected_style"), WPFFunctions.GetStyle(BaseViewController.GetViewUserControl(), "button_selectable_small_selected_style"))
            {
                // IsSelected mirrors the current browse mode, so the check mark appears when
                // Brarito Plus browsing is already active.
                Visibility = ShowBottomBraritoPlusMoviesButton() ? Visibility.Visible : Visibility.Collapsed,
                IsSelected = BrowseFunctions.IsBraritoPlusBrowseMode,
                Text = Brarito.Rental.UI.Properties.Resources.brarito_plus_movies_button,
                CheckMarkImageMargin = new Thickness(-35, -20, 0, 0)
            };
            // The click handler is hooked after the initializer, so setting IsSelected above does
            // not raise it.
            checkMarkButtonModel.OnClicked += BottomBraritoPlusMoviesButtonModel_OnClicked;
            filterBarModel.BottomBraritoPlusMoviesButtonModel = checkMarkButtonModel;

            filterBarModel.FilterBarTextVisibility = Visibility.Hidden;
            filterBarModel.FormatFilterButtonVisibility = ShowBottomFormatFilterButton() ? Visibility.Visible : Visibility.Collapsed;
            // The dictionary maps each title format to its label on the format button, with None
            // giving the generic format label; adding a key twice would throw.
            filterBarModel.FormatFilterButtonStrings = new Dictionary<TitleType, string>();
            filterBarModel.FormatFilterButtonStrings.Add(TitleType.None, Brarito.Rental.UI.Properties.Resources.format_button);
            filterBarModel.FormatFilterButtonStrings.Add(TitleType.DVD, Brarito.Rental.UI.Properties.Resources.dvd);
            filterBarModel.FormatFilterButtonStrings.Add(TitleType.BLURAY, Brarito.Rental.UI.Properties.Resources.blu_ray.ToUpper());
            filterBarModel.FormatFilterButtonStrings.Add(TitleType.DCOD, Brarito.Rental.UI.Properties.Resources.digital_code.ToUpper());   
            filterBarModel.FormatFilterButtonStrings.Add(TitleType.FOURK, Brarito.Rental.UI.Properties.Resources.four_k_uhd);
            // The selected filter button uses the disabled style variant, so a filter that is
            // already chosen shows as not pressable.
            filterBarModel.FilterButtonSelectedStyle = WPFFunctions.GetStyle(browseViewUserControl, "purple_with_purple_border_button_style_disabled");
            filterBarModel.FilterButtonUnselectedStyle = WPFFunctions.GetStyle(browseViewUserControl, "purple_with_purple_border_button_style");
            filterBarModel.SelectedFormat = BrowseState.TitleType;

            filterBarModel.PriceRangeButtonDefaultText = Brarito.Rental.UI.Properties.Resources.price_range_select_button;

            filterBarModel.PriceRangeFilterButtonVisibility = (ShowPriceRangeFilterButton() ? Visibility.Visible : Visibility.Collapsed);
            // The price button starts from the range stored in BrowseState, so a range picked
            // earlier survives a rebuild.
            filterBarModel.SelectedPriceRange = BrowseState.BrowsePriceRangeFilter;

            IConfiguration config = Configuration.Configuration.Instance;
            List<BrowseFilter> filters = null;

            // In title marketing mode the list stays null and the bar gets no filter buttons.
            if (!InTitleMarketingMode)
            {
                filters = CreateBrowseFilters(config);
            }

            filterBarModel.Filters = filters;

            // Left margin is 16 in normal browsing; in ADA mode or for games it narrows to 6 for
            // Spanish and 8 for other cultures.
            filterBarModel.FilterMargin = new Thickness(((IsADAMode || BrowseState.TitleFamily == TitleFamily.Games) ? (OrchestrationService.IsCultureSpanish() ? 6 : 8) : 16), 0, 0, 0);
            
            filterBarModel.OnBrowseFilterButtonClicked += delegate(BrowseFilter browseFilter)
            {
                // Exactly one filter is marked selected, the one equal to the clicked filter; all
                // others are cleared.
                foreach (BrowseFilter browseFilterButtom in filterBarModel.Filters)
                {
                    browseFilterButtom.IsSelected = (browseFilter == browseFilterButtom);
                }
                // The filter's effect on BrowseState is applied before the format label is read
                // back below.
                HandleFilterButtonClick(browseFilter);
                // If they intersection two of the titletypes together, we can't show what is going on
                // so in these cases, just display format_button
                if (BrowseState.TitleType == TitleType.None)
                    filterBarModel.SelectedFormat = TitleType.None;
            };

            // The model is handed to the view model only after all properties and events are set.
            browseViewModel.BrowseFilterBarModel = filterBarModel;
        }
        /// <summary>
        /// Quit behaviour depends on state: away from the default browse state it resets to that
        /// state and stays; otherwise it ends the session, asking first when the user is signed in
        /// or has items in the cart.
        /// </summary>
        private static void FilterBarModel_OnQuitButtonsClicked()
        {
            IViewService viewService = GetViewService();
            // Without a view service the home path is skipped and the quit path runs, even when
            // the browse state is not the default.
            if (viewService != null && ShowHomeButton())
            {
                ProcessWPFHit();
                AnalyticsService?.AddButtonPressEvent("BrowseHome");

                // An open browse message popup is closed before the state reset or navigation so
                // it does not stay over the next view.
                if (BrowseState.ShowingBrowseMessagePopup)
                    CloseBrowseMessagePopupUserControl();

                // Replaces the stack of state sets with the default one, which also makes
                // ShowHomeButton false, so the buttons will read QUIT.
                BrowseState.SetDefaultBrowseStateSet();

                viewService.Show();
                return;
            }

            AnalyticsService?.AddButtonPressEvent("BrowseQuit");

            if (BrowseState.ShowingBrowseMessagePopup)
                CloseBrowseMessagePopupUserControl();

            // A guest's quit only closes the open session and starts a new one.
            Action startOverAction = delegate
            {
                IBraritoRental rentalService = Core.ServiceLocator.Instance.GetService<IBraritoRental>();
                rentalService?.CloseOpenSessionAndStartNewRentalSession();
            };
            // A signed-in quit logs out, drops the email confirm result and clears loyalty point
            // records from the cart before starting a new session, so none of them carry into the
            // next session.
            Action signOutAction = delegate
            {
                Session.Session.Instance?.PersonalizationSession?.LogOut();
                if (Session.Session.Instance != null)
                    Session.Session.Instance.EmailConfirmResult = null;

                ServiceLocator.Instance.GetService<IRentalShoppingCartService>()?.CurrentRentalShoppingCart.ClearAllLoyaltyPointsRecords();

                LogHelper.Instance.Log("User has signed out.  Closing session and returning to welcome screen.");
                IBraritoRental rentalService = Core.ServiceLocator.Instance.GetService<IBraritoRental>();
                rentalService?.CloseOpenSessionAndStartNewRentalSession();
            };

            bool isSignedIn = PersonalizationFunctions.IsSignedIn;
            // The null-propagating comparison is false when the service or cart is null, so a
            // missing cart counts as empty.
            bool isCartNotEmpty = BaseViewController.RentalShoppingCartService?.CurrentRentalShoppingCart?.Count > 0;

            if (isSignedIn)
            {
                if (isCartNotEmpty)
                {
                    // Each popup gets three callbacks: the first runs the quit action without
                    // recording a button press, the second keeps browsing by going back from the
                    // popup, and the third records the quit press and runs the quit action.
                    MessagePopupViewController.ShowSignedInItemInCartQuitMessagePopupView(delegate
                    {
                        signOutAction();
                    },
                    delegate
                    {
                        AnalyticsService?.AddButtonPressEvent("BrowseQuitMessagePopupKeepBrowsing");
                        OrchestrationService.ViewGoBackSafe("QuitMessagePopup KeepBrowsing");
                    },
                     delegate
                     {
                         AnalyticsService?.AddButtonPressEvent("BrowseQuitMessagePopupQuit");
                         signOutAction();
                     });
                }
                else
                {
                    MessagePopupViewController.ShowSignedInEmptyCartQuitMessagePopupView(delegate
                    {
                        signOutAction();
                    },
                    delegate
                    {
                        AnalyticsService?.AddButtonPressEvent("BrowseQuitMessagePopupKeepBrowsing");
                        OrchestrationService.ViewGoBackSafe("QuitMessagePopup KeepBrowsing");

                    },
                     delegate
                     {
                         AnalyticsService?.AddButtonPressEvent("BrowseQuitMessagePopupQuit");
                         signOutAction();
                     });
                }
            }
            else
            {
                if (isCartNotEmpty)
                {
                    MessagePopupViewController.ShowItemInCartQuitMessagePopupView(delegate
                    {
                        startOverAction();
                    },
                     delegate
                     {
                         AnalyticsService?.AddButtonPressEvent("BrowseQuitMessagePopupKeepBrowsing");
                         OrchestrationService.ViewGoBackSafe("QuitMessagePopup KeepBrowsing");

                     },
                     delegate
                     {
                         AnalyticsService?.AddButtonPressEvent("BrowseQuitMessagePopupQuit");
                         startOverAction();
                     });
                }
                else
                {
                    // A guest with an empty cart has nothing to lose, so the session ends at once
                    // with no popup.
                    startOverAction();
                }
            }

        }
        #endregion

        #region Show functions
        /// <summary>
        /// True when any part of the browse state differs from its default: mode, selected sort,
        /// genre, rating, sort, or a page past the first.
        /// </summary>
        private static bool ShowHomeButton()
        {
            OrchestrationService.SetCurrentUICulture();

            return !(((BrowseState.BrowseMode == BrowseViewFilter.None) && (BrowseState.BrowseSelectedSort == BrowseSelectedSort.None) && (BrowseState.Genre == null) && (BrowseState.Rating == null) && (BrowseState.Sort == null) && (BrowseState.PageNumber <= 1)));
        }
        /// <summary>
        /// Refreshes only the two button texts on the current filter bar, without a full rebuild;
        /// nothing happens when no filter bar model exists.
        /// </summary>
        private static void UpdateQuitButtonsText()
        {
            BrowseViewModel browseViewModel = GetViewModel<BrowseViewModel>();
            if (browseViewModel?.BrowseFilterBarModel != null)
            {
                // ShowHomeButton is evaluated once for each text, and both calls read the same
                // state.
                browseViewModel.BrowseFilterBarModel.HomeButtonText = ShowHomeButton() ? Brarito.Rental.UI.Properties.Resources.home_button.ToUpper() : Brarito.Rental.UI.Properties.Resources.quit_button.ToUpper();
                browseViewModel.BrowseFilterBarModel.StartOverButtonText = ShowHomeButton() ? Brarito.Rental.UI.Properties.Resources.home_button.ToUpper() : Brarito.Rental.UI.Properties.Resources.quit_button.ToUpper();
            }
        }
        #endregion

        #region Popup functions
        /// <summary>
        /// Opens an option dialog with three price-range buttons that share one command; each
        /// button carries its BrowseFilter as the command parameter.
        /// </summary>
        private static void ShowPriceFilterDialog()
        {
            AnalyticsService?.AddButtonPressEvent("BrowsePriceFilter", "price_filter");
            var data = new OptionSelectionDialogInfo();
            data.HeaderText = Brarito.Rental.UI.Properties.Resources.price_filter_title;
            data.CancelButtonText = Brarito.Rental.UI.Properties.Resources.cancel_button.ToUpper();
            data.ViewAnalyticsName = "filter_by_price_view";
            data.ViewAnalyticsContext = "FilterByPriceDialog";
            // Cancel only records the press and goes back, leaving the price filter in BrowseState
            // unchanged.
            data.CancelCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), delegate
            {
                AnalyticsService?.AddButtonPressEvent("BrowseCancel");
                OrchestrationService.ViewGoBackSafe("FilterByPriceDialog_cancel");
            });
            var priceCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), (Action<BrowseFilter>)delegate (BrowseFilter selectedFilter)
            {
                // The cast relies on every button of this dialog carrying a
                // BrowsePriceRangeParameter, which holds for the three filters built below.
                var parameter = (BrowsePriceRangeParameter)selectedFilter.Parameter;
                AnalyticsService?.AddButtonPressEvent("BrowseFilter", parameter.analtyicsString);
                HandleFilterButtonClick(selectedFilter);

                // Going back after applying the filter closes the dialog.
                OrchestrationService.ViewGoBackSafe("FilterByPriceDialog_filter_selected");
            });
            
            // $0.00 - $3.99
            var text = String.Format(Brarito.Rental.UI.Properties.Resources.price_range_low_button_short, 3.99m.ToString("0.00"));
            // The low range sets only an upper bound, the high range only a lower bound, and the
            // middle range both.
            var filter = new BrowseFilter { ButtonType = BrowseFilterType.PriceRange, Name = "price_range_low_button", Parameter = new BrowsePriceRangeParameter { PriceRangeHigh = 3.99m, analtyicsString = "buy399range", buttonText = text }};
            filter.Text = String.Format(Brarito.Rental.UI.Properties.Resources.price_range_low_button, 3.99m.ToString("0.00"));
            data.ButtonData.Add(new ButtonData(filter.Text, priceCommand, filter, true));

            // $4.99 - $5.99
            text = String.Format(Brarito.Rental.UI.Properties.Resources.price_range_mid_button_short, 4.99m.ToString("0.00"));
            filter = new BrowseFilter { ButtonType = BrowseFilterType.PriceRange, Name = "price_range_mid_button", Parameter = new BrowsePriceRangeParameter { PriceRangeLow = 4.99m, PriceRangeHigh = 5.99m, analtyicsString = "buymidrange", buttonText = text }};
            filter.Text = String.Format(Brarito.Rental.UI.Properties.Resources.price_range_mid_button, 4.99m.ToString("0.00"), 5.99m.ToString("0.00"));
            // Only the middle button passes an extra text, built here as "$4.99 to $5.99" with the
            // culture's decimal separator.
            data.ButtonData.Add(new ButtonData(filter.Text, priceCommand, filter, true, $"${4.99m.ToString("0.00")} to ${5.99m.ToString("0.00")}"));

            // $6.99 and up
            text = String.Format(Brarito.Rental.UI.Properties.Resources.price_range_high_button_short, 6.99m.ToString("0.00"));
            filter = new BrowseFilter { ButtonType = BrowseFilterType.PriceRange, Name = "price_range_high_button", Parameter = new BrowsePriceRangeParameter { PriceRangeLow = 6.99m, analtyicsString = "buy699range", buttonText = text }};
            filter.Text = String.Format(Brarito.Rental.UI.Properties.Resources.price_range_high_button, 6.99m.ToString("0.00"));
            data.ButtonData.Add(new ButtonData(filter.Text, priceCommand, filter, true));

            OrchestrationService.ViewShow("option_selection_dialog_view", data);
        }
        /// <summary>
        /// The leading true only lets each condition sit on its own line; every following condition
        /// must hold, including a signed-in user.
        /// </summary>
        private static bool ShowBottomBraritoPlusMoviesButton()
        {
            return true
                && Configuration.Configuration.Instance.KioskSession.Browse.ShowTopFilterButtons
                && !IsADAMode
                && PersonalizationFunctions.IsSignedIn
                && BraritoPlusFunctions.CanShowBraritoPlusRedemption;
        }
        #endregion

        #region Top Buttons Display Logic
        private static bool ShowGenreSelectionPopupButton()
        {
            return true
                && Configuration.Configuration.Instance.KioskSession.Browse.ShowTopFilterButtons
                && !IsADAMode;
        }
        private static bool ShowRatingSelectionPopupButton()
        {
            return true
                && Configuration.Configuration.Instance.KioskSession.Browse.ShowTopFilterButtons
                && !IsADAMode;
        }
        private static bool ShowSortSelectionPopupButton()
        {
            return true
                && Configuration.Configuration.Instance.KioskSession.Browse.ShowTopFilterButtons
                && !IsADAMode;
        }
        /// <summary>
        /// The format filter applies only to the DVD family outside title marketing mode; the top
        /// and bottom checks below both build on this.
        /// </summary>
        private static bool CanShowFormatFilterButton()
        {
            return (BrowseState.TitleFamily == TitleFamily.DVD && !InTitleMarketingMode);
        }
        /// <summary>
        /// Bottom shows only when the top one does not, so the format button appears in at most one
        /// place; for example, ADA mode with DVDs puts it on the bottom bar.
        /// </summary>
        private static bool ShowBottomFormatFilterButton()
        {
            return CanShowFormatFilterButton() && !ShowTopFormatFilterButton();
        }
        private static bool ShowTopFormatFilterButton()
        {
            return true
                && Configuration.Configuration.Instance.KioskSession.Browse.ShowTopFilterButtons
                && !IsADAMode
                && CanShowFormatFilterButton();
        }
        /// <summary>
        /// All four must hold: DVD family, the ForSale sort, configured test version "A", and ADA
        /// mode on.
        /// </summary>
        private static bool ShowPriceRangeFilterButton()
        {
            if (BrowseState.TitleFamily == TitleFamily.DVD && BrowseState.BrowseSelectedSort == BrowseSelectedSort.ForSale && Configuration.Configuration.Instance.PriceFiltersOnBrowseABTestVersion == "A" && IsADAMode)
                return true;
            else
                return false;
        }
        /// <summary>
        /// False whenever top filter buttons are on outside ADA mode; otherwise true exactly while
        /// the ForSale sort is selected.
        /// </summary>
        private static bool ShowPriceRangeFilterButtons()
        {
            if (Configuration.Configuration.Instance.KioskSession.Browse.ShowTopFilterButtons && !IsADAMode)
                return false;

            return BrowseState.BrowseSelectedSort == BrowseSelectedSort.ForSale;
        }
        private static bool CanShowForSaleButton()
        {
            IStoreManager store = ServiceLocator.Instance.GetService<IStoreManager>();

            // && binds tighter than ||, so the expression is false || (store can sell used movies
            // && family is DVD && not Brarito Plus mode); the leading false changes nothing, and
            // all three conditions must hold.
            return false
                || (store != null && store.CanSellUsedMovies)
                && BrowseState.TitleFamily == TitleFamily.DVD
                && !BrowseFunctions.IsBraritoPlusBrowseMode;
        }
        /// <summary>
        /// Hidden when the top bar has it, when ForSale is already the selected sort, or when the
        /// price range button is showing.
        /// </summary>
        private static bool ShowBottomForSaleButton()
        {
            return CanShowForSaleButton() && !ShowTopForSaleButton() && BrowseState.BrowseSelectedSort != BrowseSelectedSort.ForSale && !ShowPriceRangeFilterButton();
        }
        private static bool ShowTopForSaleButton()
        {
            return true
                && Configuration.Configuration.Instance.KioskSession.Browse.ShowTopFilterButtons
                && !IsADAMode
                && CanShowForSaleButton();
        }
        /// <summary>
        /// The last filter slot exists only with top filter buttons off, outside ADA mode and
        /// outside Brarito Plus mode, the reverse of the top deals check on the configuration flag.
        /// </summary>
        private static bool CanShowLastFilterButton()
        {
            return true
                && !Configuration.Configuration.Instance.KioskSession.Browse.ShowTopFilterButtons
                && !IsADAMode
                && !BrowseFunctions.IsBraritoPlusBrowseMode;
        }
        /// <summary>
        /// Needs top filter buttons on, while the last-slot checks need them off, so the deals
        /// filter never appears in both places.
        /// </summary>
        private static bool ShowTopDealsFilterButton()
        {
            return true
                && Configuration.Configuration.Instance.KioskSession.Browse.ShowTopFilterButtons
                && Configuration.Configuration.Instance.KioskSession.Browse.ShowDealsBrowseFilterButton
                && !IsADAMode
                && !BrowseFunctions.IsBraritoPlusBrowseMode;
        }
        /// <summary>
        /// The last slot goes, in order of priority, to deals, the sweepstakes, 99 cents, then
        /// coming soon; each later check excludes the earlier ones.
        /// </summary>
        private static bool ShouldShowDeals()
        {
            return (Configuration.Configuration.Instance.KioskSession.Browse.ShowDealsBrowseFilterButton && CanShowLastFilterButton());
        }
        private static bool ShouldShowSonySweepstakes()
        {
            return (Configuration.Configuration.Instance.KioskSession.Browse.EnableSonySweepstakes && CanShowLastFilterButton() && !ShouldShowDeals());
        }
        private static bool ShouldShow99Cents()
        {
            return (Configuration.Configuration.Instance.KioskSession.Browse.Show99CentsBrowseFilterButton && CanShowLastFilterButton() && !ShouldShowDeals() && !ShouldShowSonySweepstakes());
        }
        /// <summary>
        /// Takes the slot whenever none of the three before it does, so exactly one of the four
        /// checks is true when the slot exists and none when it does not.
        /// </summary>
        private static bool ShouldShowComingSoon()
        {
            return (CanShowLastFilterButton() && !ShouldShowDeals() && !ShouldShowSonySweepstakes() && !ShouldShow99Cents());
        }
        /// <summary>
        /// The bottom check does not test ADA mode; in ADA mode the top check fails, so DVD
        /// browsing puts the A-Z button on the bottom bar.
        /// </summary>
        private static bool ShowBottomAZButton()
        {
            return (!ShowTopAZButton() && BrowseState.TitleFamily == TitleFamily.DVD);
        }
        private static bool ShowTopAZButton()
        {
            return true
                && Configuration.Configuration.Instance.KioskSession.Browse.ShowTopFilterButtons
                && !IsADAMode
                && BrowseState.TitleFamily == TitleFamily.DVD;
        }
        /// <summary>
        /// Requires top filter buttons on and ADA mode off, and hides the page number text while
        /// the NewReleases sort is selected.
        /// </summary>
        private static bool ShowBottomPageNumberText()
        {
            return true
                && Configuration.Configuration.Instance.KioskSession.Browse.ShowTopFilterButtons
                && BrowseState.BrowseSelectedSort != BrowseSelectedSort.NewReleases
                && !IsADAMode;
        }
        #endregion
    }
}
