/*
 * Builds the on-screen state of kiosk browse tiles from title products: dimming, banners, product
 * flags, add and buy buttons, stock labels and per-format buttons. It also fetches the product
 * list for the current browse filters. ConfigureDisplayProductModelsForPage takes one page's slice
 * of browse items and passes each title not yet configured to ConfigureDisplayProductModel, which
 * calls helpers for cart coverage, the product flag, the stock labels and the format buttons.
 * These steps read shared state: BrowseState, IsADAMode, the current rental shopping cart and one
 * DisplayProductModelConstants instance per pass. UpdateTitles reruns only the stock-label step
 * for out-of-stock tiles. GetBrowseKioskProducts returns null on any error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.Browse;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Session;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.Services.KioskProduct;
using Brarito.Rental.Services.Session;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using System.Windows.Controls;

namespace Brarito.Rental.Services.Controllers
{
    public partial class BrowseViewController : BaseViewController
    {
        /// <summary>
        /// This method will be responsible for configuring the <see cref="DisplayProductModel" /> for the given <paramref name="pageNumber" />.
        /// </summary>
        /// <remarks>
        /// - You must pass a <paramref name="pageNumber" /> that is consistent with the <seealso cref="BrowseControlModel.TotalPages"/> and <see cref="BrowseControlModel.VisibleItemCount"/>
        /// for the <paramref name="browseControlModel" /> to not throw an out of bounds exception.
        /// - It is expecting that the <see cref="DisplayProductModel" />'s will already be set/loaded for us to set their values we expect.  If they are not, this logic will not apply to it.
        /// </remarks>
        /// <param name="browseControlModel"></param>
        /// <param name="pageNumber">This is the page number we should be configuring.</param>
        /// <param name="isADAMiniCart">Indicates whether or not we need to configure these items as ADA Mini Cart display items.</param>
        /// <param name="configuredBrowseItemModels">Used to keep track of what <see cref="DisplayProductModel" />'s have already been configured.  This list can be editted.</param>
        private static void ConfigureDisplayProductModelsForPage(BrowseControlModel browseControlModel, int pageNumber, bool isADAMiniCart, List<long> configuredBrowseItemModels)
        {
            // Pages are 1-based. Page 0 passes this guard, but all of its indices are negative, so
            // the loop skips every item. A page equal to TotalPages is accepted, and any page
            // above it returns at once.
            if (browseControlModel?.BrowseItems == null
                || pageNumber < 0 || pageNumber > browseControlModel.TotalPages)
            {
                return;
            }

            // Worked example: with VisibleItemCount 12, page 3 gives i = 24 and lastDataIndex =
            // 36, which is exclusive, so items 24 to 35 are visited.
            int i = (pageNumber - 1) * browseControlModel.VisibleItemCount;
            int lastDataIndex = (i + browseControlModel.VisibleItemCount);
            DisplayProductModelConstants displayProductModelConstants = null;

            for (; i < lastDataIndex; i++)
            {
                // Indices past the end of the list are skipped rather than indexed, as are
                // negative ones. For example, 30 items on page 3 of 12 configure only items 24 to
                // 29.
                if (i < 0 || i > browseControlModel.BrowseItems.Count - 1)
                {
                    continue;
                }

                var eachBrowseItemModel = browseControlModel.BrowseItems[i];
                var eachKioskProduct = eachBrowseItemModel?.Data as IKioskProduct;
                var eachTitleProduct = eachKioskProduct as ITitleProduct;
                var eachDisplayProductModel = eachBrowseItemModel as DisplayProductModel;

                // Make sure this is an instance of ITitleProduct and has not already been configured.
                if (eachTitleProduct == null || configuredBrowseItemModels != null && configuredBrowseItemModels.Contains(eachTitleProduct.ProductId))
                {
                    // The tracking list holds ProductId values, so a later browse item with the
                    // same product id is skipped on any page that shares the list. A null list
                    // turns tracking off and configures every title.
                    continue;
                }

                // The constants are fetched lazily, once per call, and shared by every item on the
                // page. A page with no title products never fetches them.
                if (displayProductModelConstants == null)
                {
                    displayProductModelConstants = GetDisplayProductModelConstants();
                }

                // Actually configuring the DisplayProductModel.
                ConfigureDisplayProductModel(eachKioskProduct, eachDisplayProductModel, isADAMiniCart, displayProductModelConstants);
                // The id is recorded after configuration, so later calls with the same list skip
                // this product.
                configuredBrowseItemModels?.Add(eachTitleProduct.ProductId);
            }
        }

        private static string GetAlphaGroupCharacter(ITitleProduct browseItem)
        {
            // A null product or a null or empty SortName falls into
            // the "#" group, as does any first character outside A-Z, such as a digit.
            var alpha = browseItem != null && !string.IsNullOrEmpty(browseItem.SortName) ? browseItem.SortName.ToUpper()[0] : ' ';
            var group = "#";
            // The first letter is upper-cased before the range test, so "zoo" groups under "Z".
            // Digits, punctuation and letters outside plain A to Z, such as accented ones, stay in
            // "#".
            if (alpha >= 'A' && alpha <= 'Z')
                group = alpha.ToString();
            return group;
        }

        /// <summary>
        /// Configures the display values of the given <see cref="DisplayProductModel" /> for the given kiosk product.
        /// </summary>
        public static void ConfigureDisplayProductModel(IKioskProduct eachKioskProduct, DisplayProductModel browseItemModel, bool isADAMiniCart, DisplayProductModelConstants displayProductModelConstants)
        {
            // Later steps read titleProduct members directly, so the product passed in must be an
            // ITitleProduct. The page loop only passes such products.
            if (browseItemModel == null
                || eachKioskProduct == null)
            {
                return;
            }

            var titleProduct = eachKioskProduct as ITitleProduct;
            // A product that is not an ITitleProduct counts as not an empty case.
            bool isEmptyCase = titleProduct?.IsEmptyCase ?? false;

            var titleRollupProduct = titleProduct as MDVProduct;

            // The MDV fields are filled only for an MDVProduct, and their text is built from the
            // disc count. For example, 3 title products give "(3 " + discs_text + ")" and "3 " +
            // disc_vend. For any other product both texts are null.
            browseItemModel.MDVFieldVisibility = titleRollupProduct != null ? Visibility.Visible : Visibility.Collapsed;
            browseItemModel.MDVNumberOfDiscsText = titleRollupProduct != null ? "(" + titleRollupProduct.TitleProducts.Count + " " + Resources.discs_text + ")" : null;
            browseItemModel.MDVDiscVendText = titleRollupProduct != null ? titleRollupProduct.TitleProducts.Count + " " + Resources.disc_vend : null;

            // The ADA sort shows no banner. Otherwise a coming-soon title always gets the
            // ComingSoon banner. Any other title gets the banner BrowseFunctions chooses, told
            // whether a specific title type is selected rather than All.
            BannerType bannerType = BannerType.None;
            browseItemModel.ComingSoonButtonVisibility = Visibility.Collapsed;
            if (BrowseState.BrowseSelectedSort != BrowseSelectedSort.ADA)
            {
                if (titleProduct != null && titleProduct.ComingSoon)
                {
                    bannerType = BannerType.ComingSoon;
                }
                else
                {
                    bannerType = BrowseFunctions.GetProductBannerType(titleProduct, BrowseState.TitleType != TitleType.All);
                }
            }

            // Cart coverage is computed once here and reused for the opacity, the product flag and
            // the canAdd decision.
            var allProductFormatsInCart = AreAllProductFormatsInCart(titleProduct, displayProductModelConstants);
            // A title counts as out of stock here only when it is not in stock, and not when the
            // A/B version is "B" for a movie. Under version "B" a movie is never treated as out of
            // stock here.
            var titleFamilyOutOfStockTitleDetails = (displayProductModelConstants.OutOfStockTitleDetailsABTestVersion != "B" ||
                                                     titleProduct.TitleFamily != TitleFamily.Movie) &&
                                                    !titleProduct.InStock;

            var currentTicket = BaseViewController.RentalShoppingCartService?.CurrentRentalShoppingCart;
            // Outside RentalOnly mode, the image is dimmed to 40% when the title fails the add
            // test used for canAddTitle below or counts as out of stock. RentalOnly mode always
            // shows it at full opacity.
            if (BrowseState?.BrowseMode != BrowseViewFilter.RentalOnly &&
                (!(BrowseFunctions.CanAddProductToCart && titleProduct.IsAvailable &&
                (!allProductFormatsInCart ||
                (BrowseFunctions.IsBraritoPlusBrowseMode &&
                (!IsADAMode || !BraritoPlusFunctions.IsTitleProductSelectedBraritoPlusFreeOneNightRental(titleProduct))))) ||
                titleFamilyOutOfStockTitleDetails))
            {
                browseItemModel.ImageOpacity = .40;
            }
            else
            {
                browseItemModel.ImageOpacity = 1.0;
            }

            BrowseFunctions.ConfigureBanner(browseItemModel, titleProduct, isADAMiniCart, bannerType, BaseViewController.GetViewUserControl());
            ConfigureWatchOptionsAndDualInStock(browseItemModel, titleProduct, displayProductModelConstants);

            // The flag is computed after the banner and stock labels and uses the same
            // cart-coverage result. It is then applied with the view's user control.
            ProductFlags productFlag = GetBrowseProductFlag(titleProduct, isEmptyCase, allProductFormatsInCart);

            BrowseFunctions.ConfigureProductFlag(browseItemModel, productFlag, isADAMiniCart, BaseViewController.GetViewUserControl(), titleProduct, displayProductModelConstants);

            // This is the inverse of titleFamilyOutOfStockTitleDetails: true for in-stock titles,
            // and for every movie under A/B version "B".
            var titleFamilyCanAdd = displayProductModelConstants.OutOfStockTitleDetailsABTestVersion == "B" && titleProduct.TitleFamily == TitleFamily.Movie ||
                                     titleProduct?.InStock == true;

            // A title can be added when the cart accepts products, the title is available, and
            // some format is still missing from the cart. In Brarito Plus browse mode it can also
            // be added when every format is already in the cart, unless the ADA view has this
            // title selected as the free one-night rental.
            var canAddTitle = (BrowseFunctions.CanAddProductToCart && titleProduct != null &&
                               titleProduct.IsAvailable &&
                               (!allProductFormatsInCart ||
                                (BrowseFunctions.IsBraritoPlusBrowseMode &&
                                 (!IsADAMode || !BraritoPlusFunctions.IsTitleProductSelectedBraritoPlusFreeOneNightRental(titleProduct))))) && titleFamilyCanAdd;

            // In RentalOnly mode CanAdd is forced true, whatever canAddTitle says.
            browseItemModel.CanAdd = canAddTitle ||
                                     BrowseState.BrowseMode == BrowseViewFilter.RentalOnly;

            // In ADA mode the add button stays visible even when the title cannot be added.
            Visibility addButtonVisibility = (canAddTitle || IsADAMode
                ? Visibility.Visible
                : Visibility.Collapsed);
            browseItemModel.CornerAddButtonVisibility = !isADAMiniCart ? addButtonVisibility : Visibility.Collapsed;
            // When the add button is collapsed, the right-hand one is Hidden instead, so it keeps
            // its layout space. The corner button is always collapsed in the ADA mini cart.
            browseItemModel.RightAddButtonVisibility = addButtonVisibility != Visibility.Collapsed ? addButtonVisibility : Visibility.Hidden;
            browseItemModel.ADAMiniCartAddButtonVisibility = (isADAMiniCart ? Visibility.Visible : Visibility.Collapsed);
            browseItemModel.AddButtonPlusSignVisibility = (IsADAMode ? Visibility.Hidden : Visibility.Visible);
            browseItemModel.AddButtonTextVisibility = (IsADAMode ? Visibility.Visible : Visibility.Collapsed);
            // The style is looked up by resource key on the current view user control, and differs
            // between ADA and regular mode.
            browseItemModel.AddButtonStyle = (IsADAMode ? WPFFunctions.GetStyle(GetViewUserControl(), "rubine_white_border_button_style") : WPFFunctions.GetStyle(GetViewUserControl(), "classic_rubine_button_style"));

            // The layout is chosen in order: ADA mini cart first, then the ADA sort as the A-to-Z
            // layout, and otherwise the regular browse layout.
            if (isADAMiniCart)
            {
                browseItemModel.ConfigureForADAMiniCart();
            }
            else
            {
                if (BrowseState.BrowseSelectedSort == BrowseSelectedSort.ADA)
                {
                    browseItemModel.ConfigureForAToZBrowse();
                }
                else
                {
                    browseItemModel.ConfigureForBrowse();
                }
            }

            // A title is handled as a rollup only when its runtime type and its KioskProductType
            // both say so.
            var isTitleRollup = titleProduct is TitleRollupProduct && titleProduct.KioskProductType == KioskProductType.TitleRollup;

            // Buy shows when the cart is not full and the title is sellable and in stock or is an
            // empty case, and it must not already be covered by the cart. A rollup shows it while
            // any of its products is missing from the cart. A single title shows it only if its
            // own id is not in the cart.
            var buyButtonVisibility = !BrowseFunctions.IsShoppingCartFull
                                      && (titleProduct.IsSellableAndInStock || titleProduct.IsEmptyCase)
                                      && (isTitleRollup
                                          ? !((TitleRollupProduct)titleProduct).KioskProducts.All(x => BaseViewController.RentalShoppingCartService.CurrentRentalShoppingCart.HasTitleItem(x.ProductId))
                                          : !currentTicket.HasTitleItem(titleProduct.ProductId))
                                     ? Visibility.Visible
                                     : Visibility.Collapsed;

            // Games never show the buy button, even when the buy test passes.
            browseItemModel.ShowBuy = buyButtonVisibility == Visibility.Visible 
                                      && titleProduct.TitleFamily != TitleFamily.Game
                                      ? Visibility.Visible
                                      : Visibility.Collapsed;

            // The buttons are cleared first, so configuring the same tile again does not duplicate
            // them. Empty cases get no format buttons. A rollup adds one candidate per product,
            // ordered by TitleType value.
            browseItemModel.ButtonData.Clear();
            if (!titleProduct.IsEmptyCase)
            {
                if (isTitleRollup)
                {
                    foreach (var product in ((TitleRollupProduct)titleProduct).KioskProducts.OrderBy(p => p.TitleType))
                    {
                        AddFormatButtonData(browseItemModel, product, isTitleRollup, displayProductModelConstants);
                    }
                }
                else
                {
                    AddFormatButtonData(browseItemModel, titleProduct, isTitleRollup, displayProductModelConstants);
                }
            }

            // This is the last assignment in the method, so the tile always ends with
            // ComingSoonVisibility collapsed.
            browseItemModel.ComingSoonVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// This method is responsible for updating the out-of-stock <see cref="DisplayProductModel" /> display values in the browse and title detail views.
        /// </summary>
        public static void UpdateTitles()
        {
            // One constants instance serves both views. If a view model or its item list is
            // missing, the null-conditional chain makes that view a no-op.
            var displayProductModelConstants = GetDisplayProductModelConstants();

            // Update the displayed tiles that are out-of-stock
            BaseViewController.GetViewModel<BrowseViewModel>()?
                .BrowseProductControlModel?.BrowseItems?
                .Where(bi => bi is DisplayProductModel)?
                .Select(bi => bi as DisplayProductModel)?
                .Where(dpm => dpm.Data is ITitleProduct && !((ITitleProduct)dpm.Data).InStock)?
                .ForEach(dpm => ConfigureWatchOptionsAndDualInStock(dpm, dpm.Data as ITitleProduct, displayProductModelConstants));

            // The title detail view reuses the same stock-label logic, then forces the regular
            // watch-options and dual-in-stock labels off. The A-to-Z, add-bar, out-of-stock and
            // title-details values set by the helper remain.
            BaseViewController.GetViewModel<TitleDetailModel>()?
                .BrowseProductControlModel?.BrowseItems?
                .Where(bi => bi is DisplayProductModel)?
                .Select(bi => bi as DisplayProductModel)?
                .Where(dpm => dpm.Data is ITitleProduct && !((ITitleProduct)dpm.Data).InStock)?
                .ForEach(dpm =>
                {
                    ConfigureWatchOptionsAndDualInStock(dpm, dpm.Data as ITitleProduct, displayProductModelConstants);
                    dpm.WatchOptionsVisibility = Visibility.Collapsed;
                    dpm.DualInStockVisibility = Visibility.Collapsed;
                });
        }

        private static void ConfigureWatchOptionsAndDualInStock(DisplayProductModel browseItemModel,
            ITitleProduct titleProduct, DisplayProductModelConstants displayProductModelConstants)
        {
            // All five labels are reset first, so a tile that is no longer out of stock loses any
            // label set by an earlier pass.
            browseItemModel.WatchOptionsVisibility = Visibility.Collapsed;
            browseItemModel.WatchOptionsAZVisibility = Visibility.Collapsed;
            browseItemModel.DualInStockVisibility = Visibility.Collapsed;
            browseItemModel.DualInStockAZVisibility = Visibility.Collapsed;
            browseItemModel.OutOfStockTextAZVisibility = Visibility.Collapsed;

            // Watch options and dual-in-stock labels can only appear outside RentalOnly and ADA
            // modes, and never for empty cases.
            bool isOutOfStock = titleProduct.InStock == false &&
                               BrowseState.BrowseMode != BrowseViewFilter.RentalOnly && !IsADAMode &&
                               titleProduct.IsEmptyCase == false;

            var isWatchOptionsVisibleForThisItem = displayProductModelConstants.ShowWatchOptions && isOutOfStock;

            // Dual stock needs a kiosk with a dual partner. A rollup qualifies when any of its
            // products is in stock at the other kiosk, and a single title when its own id is. A
            // missing service, kiosk or dual object yields false.
            bool dualInStockOtherKiosk = (displayProductModelConstants.KioskClientService?.Kiosk?.HasDual ?? false) &&
                                         (titleProduct is TitleRollupProduct titleRollupProduct
                                             ? titleRollupProduct.KioskProducts?.Any(tp =>
                                                 displayProductModelConstants.KioskClientService?.Dual
                                                     ?.IsInStockInOther(tp.ProductId)
                                                 ?? false) ?? false
                                             : displayProductModelConstants.KioskClientService?.Dual?.IsInStockInOther(
                                                 titleProduct.ProductId)
                                               ?? false);

            var isDualInStockVisibleForThisItem =
                displayProductModelConstants.ShowDualInStock && isOutOfStock && dualInStockOtherKiosk;

            // Determines if this item should show the "Dual In Stock" Text
            if (isDualInStockVisibleForThisItem)
            {
                // When the partner kiosk's label cannot be read, the text falls back to "A".
                var otherKioskName = displayProductModelConstants.KioskClientService?.Kiosk?.DualKiosk?.Label ?? "A";

                if (BrowseState.BrowseSelectedSort == BrowseSelectedSort.ADA)
                {
                    browseItemModel.DualInStockAZVisibility = Visibility.Visible;
                    browseItemModel.OutOfStockTextAZVisibility = Visibility.Visible; // ADA currently writes "Out of Stock" to both layouts.
                    browseItemModel.DualInStockTextAZKioskText = string.Format(Resources.dual_in_stock_text_az_kiosk_text, otherKioskName);
                }
                else
                {
                    browseItemModel.DualInStockVisibility = Visibility.Visible;
                    browseItemModel.DualInStockTextKioskText = string.Format(Resources.dual_in_stock_text_kiosk_text, otherKioskName);
                }
            }
            // Determines if this item should show the "Watch Options" Text
            else if (isWatchOptionsVisibleForThisItem)
            {
                if (BrowseState.BrowseSelectedSort == BrowseSelectedSort.ADA)
                {
                    browseItemModel.WatchOptionsAZVisibility = Visibility.Visible;
                    browseItemModel.OutOfStockTextAZVisibility = Visibility.Visible;
                }
                else
                {
                    browseItemModel.WatchOptionsVisibility = Visibility.Visible;
                }
            }

            // This is the same test as titleFamilyCanAdd in ConfigureDisplayProductModel: true for
            // in-stock titles, and for movies under A/B version "B".
            var titleFamilyEnableAddButtonBar = (titleProduct.TitleFamily == TitleFamily.Movie &&
                                                 displayProductModelConstants.OutOfStockTitleDetailsABTestVersion ==
                                                 "B") || titleProduct?.InStock == true;

            // Determine what, if anything, to display in the place of the Add button.
            browseItemModel.AddButtonBarVisibility = (!BrowseFunctions.IsShoppingCartFull && !titleProduct.ComingSoon &&
                                                      titleFamilyEnableAddButtonBar
                ? Visibility.Visible
                : Visibility.Collapsed);
            // This ignores isOutOfStock, so the out-of-stock text can show in ADA and RentalOnly
            // modes too. It is suppressed when a dual-in-stock label is shown or the title is
            // coming soon.
            browseItemModel.OutOfStockVisibility = (!titleFamilyEnableAddButtonBar &&
                                                    !isDualInStockVisibleForThisItem && !titleProduct.ComingSoon
                ? Visibility.Visible
                : Visibility.Collapsed);
            browseItemModel.DualInStockTitleDetailsVisibility = (isDualInStockVisibleForThisItem
                ? Visibility.Visible
                : Visibility.Collapsed);
        }

        private static void AddFormatButtonData(DisplayProductModel browseItemModel, ITitleProduct product, bool isTitleRollup, DisplayProductModelConstants displayProductModelConstants)
        {
            // Games always use the product-type text priority. Other families use it only under
            // A/B version "A".
            var prioritizedTextByProductType = product.TitleFamily == TitleFamily.Game ||
                                               displayProductModelConstants.OutOfStockTitleDetailsABTestVersion == "A";

            var formatButtonProperties = TitleRollupUtilities.GetRollupFormatButtonProperties(product, false,
                displayProductModelConstants.TitleDetailFormatButtonTextValues, prioritizedTextByProductType);

            // A format whose button properties come back not visible adds no button.
            if (formatButtonProperties.Visibility != Visibility.Visible) return;

            var tilteDetailRentalFormatButtonData = new TilteDetailRentalFormatButtonData(formatButtonProperties.ButtonText, formatButtonProperties.TitleType, formatButtonProperties.ButtonTextLine2, formatButtonProperties.IsEnabled);

            // For non-movies and empty cases, the first line of the button is replaced with the
            // shared Add text.
            if (!product.IsMovie || product.IsEmptyCase)
            {
                tilteDetailRentalFormatButtonData.Line1Text = displayProductModelConstants.Add;
            }

            browseItemModel.ButtonData.Add(tilteDetailRentalFormatButtonData);
        }

        private static bool AreAllProductFormatsInCart(ITitleProduct titleProduct, DisplayProductModelConstants displayProductModelConstants)
        {
            // A null product counts as fully in the cart, which blocks adding it.
            var allProductFormatsInCart = true;

            if (titleProduct == null)
            {
                return allProductFormatsInCart;
            }

            if (titleProduct is TitleRollupProduct titleRollupProduct)
            {
                foreach (var eachProduct in titleRollupProduct.KioskProducts)
                {
                    // Only formats relevant to the browse mode count: sellable ones in BuyOnly,
                    // rentable ones in every other mode. A rollup with no relevant formats stays
                    // true.
                    if (BrowseState.BrowseMode == BrowseViewFilter.BuyOnly && eachProduct.IsSellable
                        || BrowseState.BrowseMode != BrowseViewFilter.BuyOnly && eachProduct.IsRentable)
                    {
                        // Out-of-stock formats count as covered, since they cannot be added.
                        // Example: DVD in the cart plus a rentable Blu-ray out of stock gives
                        // true. Under version "B", movie formats are never treated as out of
                        // stock, so they must be in the cart.
                        var isOutOfStock = (displayProductModelConstants.OutOfStockTitleDetailsABTestVersion != "B" ||
                                            eachProduct.TitleFamily != TitleFamily.Movie) &&
                                           !eachProduct.InStock;

                        allProductFormatsInCart = allProductFormatsInCart &&
                                                  (isOutOfStock ||
                                                   (BaseViewController.RentalShoppingCartService?.CurrentRentalShoppingCart.HasTitleItem(eachProduct.ProductId) ?? true));
                    }
                }
            }
            else
            {
                // A single title is covered exactly when its own id is in the cart, and it also
                // counts as covered when the cart service is missing.
                allProductFormatsInCart = BaseViewController.RentalShoppingCartService?.CurrentRentalShoppingCart.HasTitleItem(titleProduct.ProductId) ?? true;
            }

            return allProductFormatsInCart;
        }

        private static ProductFlags GetBrowseProductFlag(ITitleProduct titleProduct, bool isEmptyCase, bool areAllProductFormatsInCart)
        {
            var productFlag = ProductFlags.None;

            // The flag is None for a null title, a full cart or title marketing mode.
            if (titleProduct != null && !BrowseFunctions.IsShoppingCartFull && !InTitleMarketingMode)
            {
                // Checks run in priority order, and the first match wins: an out-of-stock empty
                // case, then an unavailable title, then ShowOutOfStock outside BuyOnly. A
                // type-specific flag comes last, and only while some format is still missing from
                // the cart. Otherwise the flag stays None.
                if (isEmptyCase && !titleProduct.InStock)
                {
                    productFlag = ProductFlags.OutOfStock;
                }
                else if (!titleProduct.IsAvailable)
                {
                    productFlag = ProductFlags.NotAvailable;
                }
                else if (BrowseState.BrowseMode != BrowseViewFilter.BuyOnly && titleProduct.ShowOutOfStock)
                {
                    productFlag = ProductFlags.OutOfStock;
                }
                else if (!areAllProductFormatsInCart)
                {
                    productFlag = BrowseFunctions.GetProductFlag(titleProduct);
                }
            }

            return productFlag;
        }

        // Retrieves the browse products.
        private static List<IKioskProduct> GetBrowseKioskProducts()
        {
            var browseState = Session.Session.Instance.BrowseState;
            // The full filter set is logged before the query, so a failed or empty result can be
            // matched to its inputs.
            LogHelper.Instance.Log(
             "RentalGetProducts by browseMode: {0}, family: {1}, familyType: {2}, selectedBrowseSort: {3}, selectedGenre: {4}, selectedRating: {5}, selectedSort: {6}, isADAView: {7}, priceFilterLow: {8}, priceFilterHigh {9}, studio {10}",
             browseState.BrowseMode,
             browseState.TitleFamily,
             browseState.TitleType,
             browseState.BrowseSelectedSort,
             browseState.Genre,
             browseState.Rating,
             browseState.Sort,
             IsADAMode,
             browseState.BrowsePriceRangeFilter?.PriceRangeLow,
             browseState.BrowsePriceRangeFilter?.PriceRangeHigh,
             browseState.BrowseStudio
            );

            try
            {
                var dataService = ServiceLocator.Instance.GetService<IDataService>();

                List<IKioskProduct> product;
                BrowseSort drdSort = GetBrowseSort();
                // These defaults are empty lists and false, so the query runs without promo
                // restrictions unless an offer applies.
                List<long> inCartIncludeProductList = new List<long>();
                List<long> inCartExcludeProductList = new List<long>();
                List<TitleType> inCartExcludeTitleTypeList = new List<TitleType>();
                bool inCartExcludeDiscountList = false;

                var rentalShoppingCart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>()?.CurrentRentalShoppingCart;

                // Promo include and exclude lists apply only when an in-cart offer was made and
                // not cancelled.
                if (rentalShoppingCart != null
                    && rentalShoppingCart.InCartPromoOfferMade 
                    && !rentalShoppingCart.InCartPromoOfferCancel)
                {
                    inCartIncludeProductList = PromotionService.Instance.GetInCartIncludeTitleList();
                    inCartExcludeProductList = PromotionService.Instance.GetInCartExcludeTitleList();
                    inCartExcludeTitleTypeList = PromotionService.Instance.GetInCartExcludeTitleTypeList();
                    inCartExcludeDiscountList = PromotionService.Instance.GetInCartExcludeDiscountRestriction();
                }

                // Errors come back as a list and products through the out parameter. Any error, a
                // null list or an exception is logged and turns into a null result, so callers see
                // either a list or null.
                var errorList = dataService.GetProducts(browseState.BrowseMode, browseState.TitleFamily,
                    browseState.TitleType, drdSort, (long?)(browseState.Genre), (long?)(browseState.Rating),
                    inCartIncludeProductList, inCartExcludeProductList,
                    IsADAMode, browseState.BrowsePriceRangeFilter?.PriceRangeLow, browseState.BrowsePriceRangeFilter?.PriceRangeHigh, 
                    out product, browseState.BrowseStudio, inCartExcludeTitleTypeList, inCartExcludeDiscountList);

                if (errorList.Count > 0)
                {
                    errorList.ToLogHelper();
                    return null;
                }

                if (product == null)
                {
                    LogHelper.Instance.Log("Error: RentalDataFunctions.RentalGetProducts return null");
                    return null;
                }

                LogHelper.Instance.Log("RentalGetProducts by browseViewfilter count: {0}", product.Count);
                return product;
            }
            catch (Exception e)
            {
                LogHelper.Instance.Log("An exception was raised in RentalDataFunctions.RentalGetProducts", e);
                return null;
            }
        }

        /// <summary>
        /// Determine if there are products of the given TitleType.
        /// </summary>
        /// <param name="titleType">TitleType to look for.</param>
        /// <returns>false if there are no products of titleType, true if there are.</returns>
        private static Boolean IsTitleTypeAvailable(TitleType titleType)
        {
            // A missing data service reports the type as unavailable.
            var dataService = ServiceLocator.Instance.GetService<IDataService>();
            List<IKioskProduct> titles = null;

            if (dataService == null)
            {
                return false;
            }

            // The query asks for movies of the given type across rent and buy, in ADA sort, with
            // no other filters. Its error list is not checked, so the answer depends only on
            // whether any titles came back.
            dataService.GetProducts(BrowseViewFilter.RentAndBuy, TitleFamily.Movie, titleType, BrowseSort.ADA, null,
                    null, null, null, false, null, null, out titles);

            if (titles == null)
            {
                return false;
            }

            return titles.Count > 0;
        }

        private static T GetResource<T>(FrameworkElement frameworkElement, string resourceName)
        {
            // The result is default(T) for an empty name, a null element or a resource of another
            // type. FindResource itself throws when the key is not found.
            T result = default(T);
            if (!string.IsNullOrEmpty(resourceName))
            {
                object objectFromResource = frameworkElement?.FindResource(resourceName);
                if (objectFromResource != null && objectFromResource is T)
                    result = (T)objectFromResource;
            }
            return result;
        }
    }
}
