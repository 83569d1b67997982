/*
 * Turns a press on a browse filter-bar button into a new browse state and then refreshes the
 * browse screen. HandleFilterButtonClick maps each BrowseFilterType to a browse mode, sort, title
 * type and analytics label, plus an optional price range or studio, and passes them to
 * SetBrowseFilters. SetBrowseFilters writes the shared static BrowseState, logs a
 * "browse-filter-change" event, and reconfigures the browse, mini-cart, filter-bar, checkout-bar
 * and top-menu controls in that order. Pressing a deselectable button whose sort is already active
 * clears the filter instead of applying it again. After the state changes, HandleFilterButtonClick
 * works out again which filter-bar buttons are shown.
 */
using Brarito.Core;
using Brarito.KioskDataServices.ComponentModel.TitleSearch;
using Brarito.Rental.Engine;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Browse;
using Brarito.Rental.Model.Graphics;
using Brarito.Rental.Model.Kiosk;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Session;
using Brarito.Rental.Services.ActionProcessor;
using Brarito.Rental.Services.Configuration;
using Brarito.Rental.Services.Factories;
using Brarito.Rental.UI.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using IAnalyticsService = Brarito.Rental.Model.Analytics.IAnalyticsService;

namespace Brarito.Rental.Services.Controllers
{
  public partial class BrowseViewController : BaseViewController
  {
    /// <summary>
    /// Entry point for a filter-bar press. It updates BrowseState through SetBrowseFilters, then
    /// adjusts button visibility on the current BrowseViewModel. Button types not listed in the
    /// switch change no state, but the visibility pass below still runs.
    /// </summary>
    internal static void HandleFilterButtonClick(BrowseFilter browseFilter)
    {
      BrowseFilterType buttonType = browseFilter.ButtonType;
      // This flag only matters for buttons that toggle: Coming Soon, Deals, A2Z, price, add-on and
      // studio. It becomes a deselect only when the current sort already equals the sort that
      // button would set, so a second press on the same button clears it.
      bool deselect = browseFilter.IsDeselectable;
      
      // In ADA mode any genre is dropped before the switch. The genre buttons further down set it
      // again, so a genre survives this press only when a genre button was pressed.
      if (BaseViewController.IsADAMode)
        BrowseViewController.BrowseState.Genre = new Genres?();
      
      switch (buttonType)
      {
        case BrowseFilterType.Family:
          // Resets to mode All, the Default sort and all title types, with no price range or
          // studio. It is never treated as a deselect.
          BrowseViewController.SetBrowseFilters(BrowseViewFilter.All, BrowseSelectedSort.Default, TitleType.All, "browse-filter-family,back-to-all", 1, (BrowsePriceRangeParameter)null, (string)null, false, false);
          break;
        case BrowseFilterType.Newest:
          // The format buttons (Newest, Blu-ray, DVD, UHD) let BrowseFunctions.GetBrowseMode pick
          // the mode for the chosen title type. Each format also gets its own title-name sort.
          BrowseViewController.SetBrowseFilters(BrowseFunctions.GetBrowseMode(TitleType.All), BrowseSelectedSort.Default, TitleType.All, "browse-filter-family,Newest", 1, (BrowsePriceRangeParameter)null, (string)null, false, false);
          break;
        case BrowseFilterType.BluRay:
          BrowseViewController.SetBrowseFilters(BrowseFunctions.GetBrowseMode(TitleType.BluRay), BrowseSelectedSort.TitleNameAscBluRay, TitleType.BluRay, "browse-filter-family,Blu-ray", 1, (BrowsePriceRangeParameter)null, (string)null, false, false);
          break;
        case BrowseFilterType.DVD:
          BrowseViewController.SetBrowseFilters(BrowseFunctions.GetBrowseMode(TitleType.DVD), BrowseSelectedSort.TitleNameAscDVD, TitleType.DVD, "browse-filter-family,DVD", 1, (BrowsePriceRangeParameter)null, (string)null, false, false);
          break;
        case BrowseFilterType.UHD:
          BrowseViewController.SetBrowseFilters(BrowseFunctions.GetBrowseMode(TitleType.UHD), BrowseSelectedSort.TitleNameAscUHD, TitleType.UHD, "browse-filter-family,4K-UHD", 1, (BrowsePriceRangeParameter)null, (string)null, false, false);
          break;
        case BrowseFilterType.ForSale:
          BrowseViewController.SetBrowseFilters(BrowseViewFilter.ForSaleOnly, BrowseSelectedSort.SuggestedRetailPrice, TitleType.All, "browse-filter-family,for-sale", 1, (BrowsePriceRangeParameter)null, (string)null, false, false);
          // Both branches break. The only added effect is that this ForSale button hides itself
          // when the price-range filter button is to be shown.
          if (BrowseViewController.ShowPriceRangeFilterButton())
          {
            browseFilter.IsVisible = false;
            break;
          }
          break;
        case BrowseFilterType.ComingSoon:
          // Example: Coming Soon is pressed while the sort is already SortOrder and the button is
          // deselectable. deselect is then true, so SetBrowseFilters does a full reset to mode All
          // and the Default sort instead of applying OrderableOnly again.
          BrowseViewController.SetBrowseFilters(BrowseViewFilter.OrderableOnly, BrowseSelectedSort.SortOrder, TitleType.All, "browse-filter-family,Coming-soon", 1, (BrowsePriceRangeParameter)null, (string)null, deselect && BrowseViewController.BrowseState.BrowseSelectedSort == BrowseSelectedSort.SortOrder, false);
          break;
        case BrowseFilterType.Deals:
          BrowseViewController.SetBrowseFilters(BrowseViewFilter.FeaturedDealOnly, BrowseSelectedSort.FeaturedDeals, TitleType.All, "browse-filter-family,Deals", 1, (BrowsePriceRangeParameter) null, (string) null, deselect && BrowseViewController.BrowseState.BrowseSelectedSort == BrowseSelectedSort.FeaturedDeals, false);
          break;
        case BrowseFilterType.A2Z:
          // The letter group is cleared before switching to AtoZ, so the alphabetical list opens
          // without a group selected, whether this press applies the sort or deselects it.
          BrowseViewController.BrowseState.SelectedAlphaGroupName = (string) null;
          BrowseViewController.SetBrowseFilters(BrowseFunctions.GetBrowseMode(TitleType.All), BrowseSelectedSort.AtoZ, TitleType.All, "browse-filter-family,alpha", 1, (BrowsePriceRangeParameter)null, (string)null, deselect && BrowseViewController.BrowseState.BrowseSelectedSort == BrowseSelectedSort.AtoZ, false);
          break;
        case BrowseFilterType.DigitalCodesOnly:
          // Digital codes use the ForSaleOnly mode. The console buttons below all use mode All and
          // differ only in title type and sort.
          BrowseViewController.SetBrowseFilters(BrowseViewFilter.ForSaleOnly, BrowseSelectedSort.TitleNameAscDigitalCode, TitleType.DigitalCode, "browse-filter-family,Digital Code", 1, (BrowsePriceRangeParameter)null, (string)null, false, false);
          break;
        case BrowseFilterType.XboxOneFilter:
          BrowseViewController.SetBrowseFilters(BrowseViewFilter.All, BrowseSelectedSort.TitleNameAscXboxOne, TitleType.XboxOne, "browse-filter-family,Xbox One", 1, (BrowsePriceRangeParameter)null, (string)null, false, false);
          break;
        case BrowseFilterType.Xbox360Filter:
          BrowseViewController.SetBrowseFilters(BrowseViewFilter.All, BrowseSelectedSort.TitleNameAscXbox360, TitleType.Xbox360, "browse-filter-family,Xbox 360", 1, (BrowsePriceRangeParameter)null, (string)null, false, false);
          break;
        case BrowseFilterType.PS3Filter:
          BrowseViewController.SetBrowseFilters(BrowseViewFilter.All, BrowseSelectedSort.TitleNameAscPS3, TitleType.PS3, "browse-filter-family,PS3", 1, (BrowsePriceRangeParameter)null, (string)null, false, false);
          break;
        case BrowseFilterType.PS4Filter:
          BrowseViewController.SetBrowseFilters(BrowseViewFilter.All, BrowseSelectedSort.TitleNameAscPS4, TitleType.PS4, "browse-filter-family,PS4", 1, (BrowsePriceRangeParameter) null, (string) null, false, false);
          break;
        case BrowseFilterType.WiiFilter:
          BrowseViewController.SetBrowseFilters(BrowseViewFilter.All, BrowseSelectedSort.TitleNameAscWii, TitleType.Wii, "browse-filter-family,Wii", 1, (BrowsePriceRangeParameter) null, (string) null, false, false);
          break;
        case BrowseFilterType.WiiUFilter:
          BrowseViewController.SetBrowseFilters(BrowseViewFilter.All, BrowseSelectedSort.TitleNameAscWiiU, TitleType.WiiU, "browse-filter-family,Wii U", 1, (BrowsePriceRangeParameter) null, (string) null, false, false);
          break;
        case BrowseFilterType.Switch:
          BrowseViewController.SetBrowseFilters(BrowseViewFilter.All, BrowseSelectedSort.TitleNameAscSwitch, TitleType.Switch, "browse-filter-family,Nintendo Switch", 1, (BrowsePriceRangeParameter) null, (string) null, false, false);
          break;
        case BrowseFilterType.Top20Filter:
          // The genre buttons set Genre first and pass the current BrowseState.TitleType through,
          // so an existing format choice is kept while the genre and sort change.
          BrowseViewController.BrowseState.Genre = new Genres?(Genres.ActionDrama);
          BrowseViewController.SetBrowseFilters(BrowseFunctions.GetBrowseMode(), BrowseSelectedSort.Top20, BrowseViewController.BrowseState.TitleType, "browse-filter-family,Top 20", 1, (BrowsePriceRangeParameter) null, (string) null, false, false);
          break;
        case BrowseFilterType.ActionFilter:
          BrowseViewController.BrowseState.Genre = new Genres?(Genres.ActionAndAdventure);
          BrowseViewController.SetBrowseFilters(BrowseFunctions.GetBrowseMode(), BrowseSelectedSort.Action, BrowseViewController.BrowseState.TitleType, "browse-filter-family,Action", 1, (BrowsePriceRangeParameter) null, (string) null, false, false);
          break;
        case BrowseFilterType.DramaFilter:
          BrowseViewController.BrowseState.Genre = new Genres?(Genres.Drama);
          BrowseViewController.SetBrowseFilters(BrowseFunctions.GetBrowseMode(), BrowseSelectedSort.Drama, BrowseViewController.BrowseState.TitleType, "browse-filter-family,Drama", 1, (BrowsePriceRangeParameter) null, (string) null, false, false);
          break;
        case BrowseFilterType.HorrorFilter:
          BrowseViewController.BrowseState.Genre = new Genres?(Genres.Horror);
          BrowseViewController.SetBrowseFilters(BrowseFunctions.GetBrowseMode(), BrowseSelectedSort.Horror, BrowseViewController.BrowseState.TitleType, "browse-filter-family,Horror", 1, (BrowsePriceRangeParameter) null, (string) null, false, false);
          break;
        case BrowseFilterType.ComedyFilter:
          BrowseViewController.BrowseState.Genre = new Genres?(Genres.Comedy);
          BrowseViewController.SetBrowseFilters(BrowseFunctions.GetBrowseMode(), BrowseSelectedSort.Comedy, BrowseViewController.BrowseState.TitleType, "browse-filter-family,Comedy", 1, (BrowsePriceRangeParameter) null, (string) null, false, false);
          break;
        case BrowseFilterType.FamilyFilter:
          BrowseViewController.BrowseState.Genre = new Genres?(Genres.Family);
          BrowseViewController.SetBrowseFilters(BrowseFunctions.GetBrowseMode(), BrowseSelectedSort.FamilyMovies, BrowseViewController.BrowseState.TitleType, "browse-filter-family,Family", 1, (BrowsePriceRangeParameter) null, (string) null, false, false);
          break;
        case BrowseFilterType.PriceFilter:
          // This branch does anything only when the button carries a BrowsePriceRangeParameter.
          // Without one, the press changes no state.
          if (browseFilter.Parameter is BrowsePriceRangeParameter parameter)
          {
            // The range stored before this press. It is compared with the pressed range to decide
            // whether the press toggles the same range off.
            BrowsePriceRangeParameter filter = BrowseViewController.BrowseState.BrowsePriceRangeFilter;
            bool lowRangeMatches;
            // Each bucket is recognised by one boundary: a high of 3.99 or 5.99, or a low of 6.99.
            // It counts as a match only if the stored filter exists and has the same boundary.
            if (parameter.PriceRangeHigh.GetValueOrDefault() == 3.99M && parameter.PriceRangeHigh.HasValue && filter != null)
            {
              decimal? currentHigh = filter.PriceRangeHigh;
              decimal lowRangeHigh = 3.99M;
              lowRangeMatches = currentHigh.GetValueOrDefault() == lowRangeHigh & currentHigh.HasValue;
            }
            else
              lowRangeMatches = false;
            decimal? selectedHigh = parameter.PriceRangeHigh;
            decimal middleRangeHigh = 5.99M;
            bool middleRangeMatches;
            if (selectedHigh.GetValueOrDefault() == middleRangeHigh & selectedHigh.HasValue && filter != null)
            {
              decimal? currentHigh = filter.PriceRangeHigh;
              decimal currentMiddleRangeHigh = 5.99M;
              middleRangeMatches = currentHigh.GetValueOrDefault() == currentMiddleRangeHigh & currentHigh.HasValue;
            }
            else
              middleRangeMatches = false;
            decimal? selectedLow = parameter.PriceRangeLow;
            decimal highRangeLow = 6.99M;
            bool highRangeMatches;
            // The top bucket is matched on its low bound rather than its high bound, so its high
            // value plays no part here.
            if (selectedLow.GetValueOrDefault() == highRangeLow & selectedLow.HasValue && filter != null)
            {
              decimal? currentLow = filter.PriceRangeLow;
              decimal currentHighRangeLow = 6.99M;
              highRangeMatches = currentLow.GetValueOrDefault() == currentHighRangeLow & currentLow.HasValue;
            }
            else
              highRangeMatches = false;
            // Example: the pressed range has a high of 5.99 and the stored filter's high is also
            // 5.99, so middleRangeMatches is true and samePriceRange is true. If the stored high
            // were 3.99, all three checks would be false and the new range would simply replace
            // the old one.
            bool samePriceRange = lowRangeMatches || middleRangeMatches || highRangeMatches;
            // The deselect only happens if the sort is already SuggestedRetailPrice and the
            // pressed range matches the stored one. samePriceRange also goes in as
            // deselectPriceRange, so the deselect clears just the price range and keeps the mode
            // and sort. When deselect is false, that last argument is not read.
            BrowseViewController.SetBrowseFilters(BrowseViewFilter.ForSaleOnly, BrowseSelectedSort.SuggestedRetailPrice, TitleType.All, "browse-filter-family," + parameter.analtyicsString, 1, parameter, (string) null, deselect && BrowseViewController.BrowseState.BrowseSelectedSort == BrowseSelectedSort.SuggestedRetailPrice && samePriceRange, samePriceRange);
            break;
          }
          break;
        case BrowseFilterType.AddOnMovieFilter:
          if (browseFilter.Parameter is BrowsePriceRangeParameter addOnParameter)
          {
            // The add-on button passes its own range and sorts by price descending. Pressing it
            // again while that sort is active resets the whole browse state.
            BrowseViewController.SetBrowseFilters(BrowseViewFilter.All, BrowseSelectedSort.SuggestedRetailPriceDescending, TitleType.All, "browse-filter-family,$.99", 1, addOnParameter, (string) null, deselect && BrowseViewController.BrowseState.BrowseSelectedSort == BrowseSelectedSort.SuggestedRetailPriceDescending, false);
            break;
          }
          break;
        case BrowseFilterType.SonyFilter:
          // The only case that sets a studio. A later press on any other button passes a null
          // studio, which clears it.
          BrowseViewController.SetBrowseFilters(BrowseViewFilter.All, BrowseSelectedSort.Sony, TitleType.All, "browse-filter-family,Sony Sweepstakes", 1, (BrowsePriceRangeParameter) null, "Sony", deselect && BrowseViewController.BrowseState.BrowseSelectedSort == BrowseSelectedSort.Sony, false);
          break;
        case BrowseFilterType.BraritoPlusFilter:
          BrowseViewController.SetBrowseFilters(BrowseViewFilter.BraritoPlusOnly, BrowseSelectedSort.Default, TitleType.All, "browse-filter-family,Brarito+", 1, (BrowsePriceRangeParameter) null, (string) null, false, false);
          break;
      }
      // From here on, only button visibility and the selected format on the filter bar change.
      // This is skipped when there is no view model or filter-bar model.
      BrowseViewModel viewModel = BaseViewController.GetViewModel<BrowseViewModel>();
      if (viewModel?.BrowseFilterBarModel != null)
      {
        List<BrowseFilter> filters = viewModel?.BrowseFilterBarModel?.Filters;
        if (filters != null)
        {
          foreach (BrowseFilter filterButton in filters)
          {
            if (filterButton.ButtonType == BrowseFilterType.ForSale)
            {
              // The ForSale button's visibility is recomputed unless the configured A/B test
              // version is "B". With "B", it keeps whatever visibility it had, including being
              // hidden by the ForSale case above.
              if (Configuration.Configuration.Instance.PriceFiltersOnBrowseABTestVersion != "B")
                filterButton.IsVisible = BrowseViewController.ShowBottomForSaleButton();
            }
            else if (filterButton.ButtonType == BrowseFilterType.PriceFilter)
            {
              filterButton.IsVisible = BrowseViewController.ShowPriceRangeFilterButtons();
            }
            else if (filterButton.ButtonType == BrowseFilterType.DVD || filterButton.ButtonType == BrowseFilterType.BluRay || filterButton.ButtonType == BrowseFilterType.UHD)
            {
              // The separate format buttons are always hidden here. Instead, the bar's
              // SelectedFormat mirrors the TitleType now stored in BrowseState. It is set once for
              // each format button found, always to the same value.
              filterButton.IsVisible = false;
              viewModel.BrowseFilterBarModel.SelectedFormat = BrowseViewController.BrowseState.TitleType;
            }
          }
        }
        // These two bar-level visibilities are worked out again after every press, even when the
        // filter list is null.
        viewModel.BrowseFilterBarModel.FormatFilterButtonVisibility = BrowseViewController.ShowBottomFormatFilterButton() ? Visibility.Visible : Visibility.Collapsed;
        viewModel.BrowseFilterBarModel.PriceRangeFilterButtonVisibility = BrowseViewController.ShowPriceRangeFilterButton() ? Visibility.Visible : Visibility.Collapsed;
      }
    }

    /// <summary>
    /// Applies one filter change to the shared BrowseState and then refreshes the dependent
    /// controls. It has three paths: a price-range-only deselect, a full reset, or applying the
    /// arguments as given. A null pageNumber leaves the current page unchanged; every caller in
    /// this file passes 1.
    /// </summary>
    internal static void SetBrowseFilters(
      BrowseViewFilter browseMode,
      BrowseSelectedSort browseSelectedSort,
      TitleType titleType,
      string analyticAttributeValue,
      int? pageNumber,
      BrowsePriceRangeParameter priceRange = null,
      string studio = null,
      bool deselect = false,
      bool deselectPriceRange = false)
    {
      // Can be null. Every write to the view model checks for that, and the Configure calls at the
      // end get the value as it is.
      BrowseViewModel viewModel = BaseViewController.GetViewModel<BrowseViewModel>();
      if (deselect)
      {
        // Clears only the price range and goes back to page 1. Mode, sort, title type and studio
        // stay as they were, so the rest of the browse view is kept.
        if (deselectPriceRange)
        {
          BrowseViewController.BrowseState.BrowsePriceRangeFilter = (BrowsePriceRangeParameter) null;
          BrowseViewController.BrowseState.PageNumber = 1;
          if (!string.IsNullOrEmpty(analyticAttributeValue))
          {
            IAnalyticsService analyticsService = BaseViewController.AnalyticsService;
            if (analyticsService != null)
              analyticsService.AddButtonPressEvent("browse-filter-change", string.Format((analyticAttributeValue + ",deselect")));
          }
          if (viewModel != null)
            viewModel.BrowseFilterBarModel.SelectedPriceRange = (BrowsePriceRangeParameter) null;
        }
        else
        {
          // A full reset keeps BraritoPlusOnly if that was the requested mode; any other mode
          // falls back to All.
          BrowseViewController.BrowseState.BrowseMode = browseMode == BrowseViewFilter.BraritoPlusOnly ? BrowseViewFilter.BraritoPlusOnly : BrowseViewFilter.All;
          // A full reset ignores the sort, title type, price range and studio that were passed in,
          // and restores the defaults.
          BrowseViewController.BrowseState.BrowseSelectedSort = BrowseSelectedSort.Default;
          BrowseViewController.BrowseState.TitleType = TitleType.All;
          BrowseViewController.BrowseState.BrowsePriceRangeFilter = (BrowsePriceRangeParameter) null;
          BrowseViewController.BrowseState.PageNumber = 1;
          BrowseViewController.BrowseState.BrowseStudio = (string) null;
          if (!string.IsNullOrEmpty(analyticAttributeValue))
          {
            IAnalyticsService analyticsService = BaseViewController.AnalyticsService;
            if (analyticsService != null)
              analyticsService.AddButtonPressEvent("browse-filter-change", string.Format((analyticAttributeValue + ",deselect")));
          }
          if (viewModel != null)
            viewModel.BrowseFilterBarModel.SelectedPriceRange = (BrowsePriceRangeParameter) null;
        }
      }
      else
      {
        // When not deselecting, every field comes straight from the arguments. A null priceRange
        // or studio therefore clears any range or studio left from an earlier press.
        BrowseViewController.BrowseState.BrowseMode = browseMode;
        BrowseViewController.BrowseState.BrowseSelectedSort = browseSelectedSort;
        BrowseViewController.BrowseState.TitleType = titleType;
        BrowseViewController.BrowseState.BrowsePriceRangeFilter = priceRange;
        if (pageNumber.HasValue)
          BrowseViewController.BrowseState.PageNumber = pageNumber.Value;
        BrowseViewController.BrowseState.BrowseStudio = studio;
        if (!string.IsNullOrEmpty(analyticAttributeValue))
        {
          IAnalyticsService analyticsService = BaseViewController.AnalyticsService;
          if (analyticsService != null)
            analyticsService.AddButtonPressEvent("browse-filter-change", analyticAttributeValue);
        }
        if (viewModel != null)
          viewModel.BrowseFilterBarModel.SelectedPriceRange = priceRange;
      }
      // Runs after BrowseState is final on all three paths, so each control is built from the
      // updated state rather than the previous one.
      BrowseViewController.ConfigureBrowseControl(viewModel);
      BrowseViewController.ConfigureMiniCartControl(viewModel);
      BrowseViewController.ConfigureBrowseFilterBar();
      BrowseViewController.ConfigureCheckOutBar(viewModel);
      BrowseViewController.ConfigureTopMenu(viewModel);
    }

    /// <summary>
    /// Overload with no arguments that fetches the current BrowseViewModel itself before
    /// configuring the browse control.
    /// </summary>
    private static void ConfigureBrowseControl() => BrowseViewController.ConfigureBrowseControl(BaseViewController.GetViewModel<BrowseViewModel>());
  }
}
