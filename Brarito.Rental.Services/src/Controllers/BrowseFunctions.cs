/*
 * Static helpers for the kiosk browse screens: they add titles to the rental cart, pick the flag
 * and banner for a product tile, clean up names, format prices and open related popups. Adding a
 * title goes through AddProductToCart, which resets the per-add warning flags and marks the
 * session as being in the add flow. It then calls AddProductToCartIfUserApprovesWarnings, which
 * runs a chain of warning checks. A check that opens a popup returns false, and that popup's
 * continue callback re-enters the chain, so the item is added only after every check passes.
 * Cancel and timeout callbacks clear IsInAddProductFlow and go back without adding anything. State
 * is shared through the static flags, the session's BrowseState, and services looked up from
 * ServiceLocator on each use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Analytics;
using Brarito.Rental.Model.Browse;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.KioskClientService;
using Brarito.Rental.Model.KioskClientService.Subscriptions;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Personalization;
using Brarito.Rental.Model.Pricing;
using Brarito.Rental.Model.Profile;
using Brarito.Rental.Model.Session;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.Services.Configuration;
using Brarito.Rental.Services.KioskProduct;
using Brarito.Rental.Services.Session;
using Brarito.Rental.Services.ShoppingCart;
using Brarito.Rental.UI;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.Services.Controllers
{
  public class BrowseFunctions
  {
    /// <summary>
    /// Per-add "already approved" flags for the warning popups that the user approved in the
    /// current add attempt. AddProductToCart resets all five before each add, so these warnings
    /// appear again for every new add. The 4K and mature flags live on BrowseState instead and are
    /// not reset there.
    /// </summary>
    private static bool _purchaseWarningShown;
    private static bool _adaPurchaseWarningShown;
    private static bool _digitalCodeWarningShown;
    private static bool _subPlatformWarningShown;
    private static bool _multiDiscWarningShown;

    /// <summary>
    /// Entry point for adding a title where a Brarito+ free night may apply. With benefit id 2, if
    /// the title is already in the cart, the existing line is marked as the free night instead of
    /// adding a second copy. In every other case the title goes through the normal AddProductToCart
    /// flow. Nothing happens when there is no current cart or no title.
    /// </summary>
    public static void SetBraritoPlusFreeOneNightRentalOrAddProductToCart(AddProductToCartParameters addProductToCartParameters)
    {
      IRentalShoppingCart rentalShoppingCart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>()?.CurrentRentalShoppingCart;
      if (rentalShoppingCart == null)
        return;
      if (addProductToCartParameters?.TitleProduct != null)
      {
        // Benefit id 2 is the same id that ShowRentalPopupView passes while in Brarito+ browse
        // mode.
        int? braritoPlusBenefitId = addProductToCartParameters.BraritoPlusBenefitId;
        int num = 2;
        if (braritoPlusBenefitId.GetValueOrDefault() == num & braritoPlusBenefitId.HasValue && (rentalShoppingCart != null && rentalShoppingCart.HasTitleItem(addProductToCartParameters.TitleProduct.ProductId)))
        {
          // The filter turns on every Include flag so that the existing line is found even when it
          // is a flash deal, a loyalty redemption, multi-night priced or under a discount
          // restriction. Only the first match is used.
          IRentalShoppingCartTitleItem rentalShoppingCartTitleItem = (rentalShoppingCart == null ? (IRentalShoppingCartTitleItem) null : rentalShoppingCart.GetTitleItemsByCriteria((IRentalShoppingCartFilterCriteria) new RentalShoppingCartFilterCriteria()
          {
            IncludeProducts = new List<long>()
            {
              addProductToCartParameters.TitleProduct.ProductId
            },
            IncludeFlashDeals = true,
            IncludeLoyaltyRedeemedItems = true,
            IncludeMultiNightPricedItems = true,
            IncludeDiscountRestrictionItems = true
          })?.FirstOrDefault<IRentalShoppingCartTitleItem>());
          if (rentalShoppingCartTitleItem != null)
          {
            BraritoPlusFunctions.ValidateAndSetFreeOneNightRental(rentalShoppingCartTitleItem, false, "browse_view");
            return;
          }
        }
        else
          BrowseFunctions.AddProductToCart(addProductToCartParameters);
      }
    }

    /// <summary>
    /// Convenience overload for a plain browse-view add that has no pricing record and no Brarito+
    /// benefit.
    /// </summary>
    public static void AddProductToCart(
      ITitleProduct titleProduct,
      bool isPurchase = false)
    {
      BrowseFunctions.AddProductToCart(new AddProductToCartParameters()
      {
        TitleProduct = titleProduct,
        IsPurchase = isPurchase,
        PricingRecord = (IPricingRecord) null,
        ItemSourceType = ItemSourceType.RegularBrowseView,
        BraritoPlusBenefitId = new int?()
      });
    }

    /// <summary>
    /// Same as the overload above, but passes an explicit pricing record, which AddTitleItem
    /// receives at the end of the warning chain.
    /// </summary>
    public static void AddProductToCart(
      ITitleProduct titleProduct,
      bool isPurchase,
      IPricingRecord pricingRecord)
    {
      BrowseFunctions.AddProductToCart(new AddProductToCartParameters()
      {
        TitleProduct = titleProduct,
        IsPurchase = isPurchase,
        PricingRecord = pricingRecord,
        ItemSourceType = ItemSourceType.RegularBrowseView,
        BraritoPlusBenefitId = new int?()
      });
    }

    /// <summary>
    /// Starts one add attempt. It logs a buy or add-to-cart button press, remembers the view that
    /// is on top so the post-add navigation can return from it, clears the per-add warning flags
    /// and marks the add flow as active before the warning chain runs. A null parameter object or a
    /// null title returns before any of this.
    /// </summary>
    public static void AddProductToCart(AddProductToCartParameters addProductToCartParameters)
    {
      if (addProductToCartParameters?.TitleProduct == null)
        return;
      if (addProductToCartParameters.IsPurchase)
        BrowseFunctions.AnalyticsService?.AddButtonPressEvent("BrowseFunctionsBuy", (string) null)?.AddData((IAnalyticsData) ProductData.ToProductData(addProductToCartParameters.TitleProduct));
      else
        BrowseFunctions.AnalyticsService?.AddButtonPressEvent("BrowseFunctionsShoppingCartAddItem", (string) null)?.AddData((IAnalyticsData) ProductData.ToProductData(addProductToCartParameters.TitleProduct));
      IViewService service = ServiceLocator.Instance.GetService<IViewService>();
      // ItemAddedFromView is compared later against view names such as "product_detail_view" to
      // decide how to unwind the view stack once the item has been added.
      Session.Session.Instance.BrowseState.ItemAddedFromView = service?.Peek();
      // These must be cleared before the chain starts. If a flag were still set from an earlier
      // add, that warning would be skipped for this product.
      BrowseFunctions._purchaseWarningShown = false;
      BrowseFunctions._adaPurchaseWarningShown = false;
      BrowseFunctions._digitalCodeWarningShown = false;
      BrowseFunctions._subPlatformWarningShown = false;
      BrowseFunctions._multiDiscWarningShown = false;
      // Set here and cleared by a cancel or timeout callback, or by a successful add in
      // AddProductToCartIfUserApprovesWarnings.
      if (Session.Session.Instance != null)
        Session.Session.Instance.IsInAddProductFlow = true;
      BrowseFunctions.AddProductToCartIfUserApprovesWarnings(addProductToCartParameters);
    }

    /// <summary>
    /// Shows the cart-full popup. The first callback goes back from the popup and then pushes and
    /// shows the idle timeout message view. The second callback records that the message has been
    /// shown and just goes back.
    /// </summary>
    public static void ShowCartFullMessage() => MessagePopupViewController.ShowMessageCartFull((Action) (() =>
    {
      IViewService service = ServiceLocator.Instance.GetService<IViewService>();
      // IsShoppingCartFullMessagesOpen stays true only while GoBackSafe runs for the popup, and is
      // cleared before the idle timeout view is pushed.
      BrowseFunctions.BrowseState.IsShoppingCartFullMessagesOpen = true;
      service?.GoBackSafe("MessagePopupViewController.ShowMessageCartFull");
      BrowseFunctions.BrowseState.IsShoppingCartFullMessagesOpen = false;
      service.Push("idle_timeout_message_view");
      service.Show();
    }), (Action) (() =>
    {
      BrowseFunctions.BrowseState.ShoppingCartFullMessagesShown = true;
      BrowseFunctions.BrowseState.IsShoppingCartFullMessagesOpen = false;
      ServiceLocator.Instance.GetService<IViewService>()?.GoBackSafe("MessagePopupViewController.ShowMessageCartFull");
    }));

    /// <summary>
    /// Switches browse into Brarito+ mode and brings up the browse view. If a browse_view frame is
    /// already on the stack, the stack unwinds to it instead of pushing a second one.
    /// </summary>
    public static void ShowBrowseViewBraritoPlus(string contextMessage)
    {
      Session.Session.Instance.BrowseState.BrowseMode = BrowseViewFilter.BraritoPlusBrowseOption;
      int stackPosition;
      if (ServiceLocator.Instance.GetService<IViewService>()?.PeekViewFrameByName("browse_view", out stackPosition) != null)
        OrchestrationService.UnwindToSafe("browse_view", true, contextMessage);
      else
        OrchestrationService.ViewShow("browse_view");
    }

    /// <summary>
    /// Fills in the flag fields of a tile model from the ProductFlagCollection entry that matches
    /// productFlags. The flag is visible only when it is not hidden, the entry exists and it is not
    /// None. A flash deal shows its first-night price. Other flags show their resource text. The
    /// top margin is set only when the flag ends up visible.
    /// </summary>
    public static void ConfigureProductFlag(
      DisplayProductModel displayProductModel,
      ProductFlags productFlags,
      bool hideFlag,
      FrameworkElement frameworkElementToGetStyleFrom,
      ITitleProduct titleProduct,
      DisplayProductModelConstants displayProductModelConstants)
    {
      ProductFlag productFlag = ProductFlagCollection.Instance.FirstOrDefault<ProductFlag>((Func<ProductFlag, bool>) (x => x.Flag == productFlags));
      // The lookup above runs before this null check, but nothing is written when there is no
      // model.
      if (displayProductModel == null)
        return;
      displayProductModel.FlagVisibility = !hideFlag && productFlag != null && productFlag.Flag != ProductFlags.None ? Visibility.Visible : Visibility.Collapsed;
      displayProductModel.FlagStyle = frameworkElementToGetStyleFrom.GetStyle(productFlag?.FlagStyleName);
      // Under version "B" of the OutOfStockTitleDetailsABTestVersion setting, a TrendingNow flag
      // on a movie is hidden and its style is dropped, even when it passed the visibility test
      // above.
      if (displayProductModelConstants?.OutOfStockTitleDetailsABTestVersion == "B" && productFlag != null && productFlag.Flag == ProductFlags.TrendingNow && titleProduct.TitleFamily == TitleFamily.Movie)
      {
        displayProductModel.FlagVisibility = Visibility.Collapsed;
        displayProductModel.FlagStyle = (Style) null;
      }
      if (productFlag != null && productFlag.Flag == ProductFlags.FlashDeal)
      {
        TitleRollupProduct titleRollupProduct = titleProduct as TitleRollupProduct;
        // For a rollup, the price comes from the first kiosk product that has a deal. For a single
        // title it is the first rental price record. With no record the price falls back to 0.
        IPricingRecord pricingRecord = titleRollupProduct == null ? titleProduct?.RentalPriceRecords?.FirstOrDefault<IPricingRecord>() : titleRollupProduct.KioskProducts?.Where<ITitleProduct>((Func<ITitleProduct, bool>) (kp => kp.HasDeal))?.FirstOrDefault<ITitleProduct>()?.RentalPriceRecords?.FirstOrDefault<IPricingRecord>();
        decimal num1 = pricingRecord != null ? pricingRecord.InitialNight : 0M;
        // Prices under 1 are shown in cents: an InitialNight of 0.99 formats the cents resource
        // with 99.00. A price of 1.49 or more uses the dollar resource with 1.49. A missing record
        // gives 0, which takes the cents branch with 0.
        string str = num1 < 1M ? string.Format(Resources.flag_flash_deal_price_cents, (num1 * 100M)) : string.Format(Resources.flag_flash_deal_price_dollar, num1);
        displayProductModel.FlagText = str;
      }
      else
        displayProductModel.FlagText = !string.IsNullOrEmpty(productFlag?.TextKeyName) ? Resources.ResourceManager.GetString(productFlag?.TextKeyName) : null;
      if (displayProductModel.FlagVisibility != Visibility.Visible)
        return;
      displayProductModel.FlagMargin = new Thickness(0.0, 31.0, 0.0, 0.0);
    }

    /// <summary>
    /// Picks one flag for a title by fixed precedence: sweepstakes, then flash deal, then genre
    /// 1002, then genre 1104, then the age- and genre-based flags. The first match wins. A null
    /// title gives None.
    /// </summary>
    public static ProductFlags GetProductFlag(ITitleProduct titleProduct)
    {
      ProductFlags productFlag = ProductFlags.None;
      if (titleProduct != null)
      {
        ServiceLocator.Instance.GetService<IConfiguration>();
        // The Studio check is case-insensitive because of ToLower.
        if (Configuration.Configuration.Instance.KioskSession.Browse.EnableSonySweepstakes && titleProduct.Studio.ToLower() == "sony")
          productFlag = ProductFlags.Sweepstakes;
        else if (titleProduct.HasDeal && BrowseFunctions.BrowseState.BrowseMode != BrowseViewFilter.Purchase && BrowseFunctions.BrowseState.BrowseSelectedSort != BrowseSelectedSort.FeaturedFlashDeals)
          productFlag = ProductFlags.FlashDeal;
        else if (titleProduct.Genres.Contains(1002L))
          productFlag = ProductFlags.Category;
        else if (titleProduct.Genres.Contains(1104L))
        {
          productFlag = ProductFlags.LoyaltyPick;
        }
        else
        {
          // Age is counted in days since MerchandiseDate. For example, 10 days with none of the
          // checked genres gives TrendingNow. 120 days in the movie family, with the data service
          // reporting the product as thinned, gives NewToIndustry. Anything between 28 and 105
          // days with no genre match stays None.
          double totalDays = (DateTime.Now - titleProduct.MerchandiseDate).TotalDays;
          // num is 1 when the data service reports the product as thinned. A missing service
          // counts as not thinned.
          int num = ServiceLocator.Instance.GetService<IDataService>()?.GetIsProductThinned(titleProduct.ProductId) ?? false ? 1 : 0;
          // The two "new" genre flags are suppressed in the opposite title family: NewInStore does
          // not appear while browsing games, and NewInGames does not appear while browsing movies.
          if (titleProduct.Genres.Contains(1025L) && Session.Session.Instance.BrowseState.TitleFamily != TitleFamily.Game)
            productFlag = ProductFlags.NewInStore;
          else if (titleProduct.Genres.Contains(1095L) && Session.Session.Instance.BrowseState.TitleFamily != TitleFamily.Movie)
            productFlag = ProductFlags.NewInGames;
          else if (totalDays <= 28.0)
            productFlag = ProductFlags.TrendingNow;
          else if (totalDays >= 105.0 && !(Session.Session.Instance.BrowseState.TitleFamily == TitleFamily.Game) && num != 0)
            productFlag = ProductFlags.NewToIndustry;
        }
      }
      return productFlag;
    }

    /// <summary>
    /// Maps the title type to a banner: Game gives InStore, FourKBluRay gives Digital, Curbside
    /// gives BluRay, and DVD gives DVD only when showDvdBanners is set and the title is not a
    /// rollup. Any other type, or a null title, gives None.
    /// </summary>
    public static BannerType GetProductBannerType(
      ITitleProduct titleProduct,
      bool showDvdBanners = false)
    {
      BannerType productBannerType = BannerType.None;
      if (titleProduct != null)
      {
        if (titleProduct.TitleType == TitleType.Game)
          productBannerType = BannerType.InStore;
        else if (titleProduct.TitleType == TitleType.FourKBluRay)
          productBannerType = BannerType.Digital;
        else if (showDvdBanners && titleProduct.TitleType == TitleType.DVD && !(titleProduct is TitleRollupProduct))
          productBannerType = BannerType.DVD;
        else if (titleProduct.TitleType == TitleType.Curbside)
          productBannerType = BannerType.BluRay;
      }
      return productBannerType;
    }

    /// <summary>
    /// Returns the product name with a trailing format label removed. The labels tried are the
    /// localized title-type name, the same name without spaces, and the comma-separated alternate
    /// names, each in bare and parenthesized form. A null title or null name returns null.
    /// </summary>
    public static string GetProductDisplayName(ITitleProduct titleProduct)
    {
      string str = (string) null;
      if (titleProduct != null && titleProduct.ProductName != null)
      {
        TitleTypeProperty titleTypeProperty = (TitleTypeProperty) null;
        TitleTypeProperties.Properties.TryGetValue(titleProduct.TitleType, out titleTypeProperty);
        string name = titleTypeProperty?.GetName(Resources.ResourceManager);
        // For a type name "A B" the list holds "A B", "(A B)", "AB" and "(AB)", and then each
        // alternate name with and without parentheses.
        List<string> searchForAndRemoveEndingTextList = new List<string>()
        {
          name,
          "(" + name + ")",
          name.Replace(" ", string.Empty),
          "(" + name.Replace(" ", string.Empty) + ")"
        };
        string alternateNames = titleTypeProperty?.GetAlternateNames(Resources.ResourceManager);
        if (!string.IsNullOrEmpty(alternateNames))
        {
          // Alternate names are split on commas exactly as stored, so any spaces around the commas
          // stay part of each suffix.
          List<string> list = alternateNames?.Split(',')?.ToList<string>();
          if (list != null)
          {
            foreach (string str1 in list)
            {
              searchForAndRemoveEndingTextList.Add(str1);
              searchForAndRemoveEndingTextList.Add("(" + str1 + ")");
            }
          }
        }
        str = BrowseFunctions.RemoveEndingText(titleProduct.ProductName, searchForAndRemoveEndingTextList);
      }
      return str;
    }

    /// <summary>
    /// Strips matching suffixes in list order, ignoring case and trimming after each cut, so more
    /// than one suffix can be removed one after another. For example, "Movie (Abc)" with "(Abc)" in
    /// the list becomes "Movie". A suffix is never removed when it would leave an empty string, so
    /// a name that is only the label is kept.
    /// </summary>
    private static string RemoveEndingText(string source, List<string> searchForAndRemoveEndingTextList)
    {
      string str = source?.Trim();
      if (!string.IsNullOrEmpty(str) && searchForAndRemoveEndingTextList != null)
      {
        foreach (string text1 in searchForAndRemoveEndingTextList)
        {
          if (!string.IsNullOrEmpty(text1) && str.ToUpper().EndsWith(text1.ToUpper()) && str.Length > text1.Length)
            str = str.Substring(0, str.Length - text1.Length)?.Trim();
        }
      }
      return str;
    }

    /// <summary>
    /// Sets banner visibility, banner, text and background on a tile. For None it only collapses
    /// the banner. The InStore banner text is its resource text followed by the merchandise date as
    /// month/day without leading zeros. Other banners use the resource text alone.
    /// </summary>
    public static void ConfigureBanner(
      DisplayProductModel displayProductModel,
      ITitleProduct titleProduct,
      bool hideBanner,
      BannerType bannerType,
      FrameworkElement frameworkElementToGetStyleFrom)
    {
      displayProductModel.BannerVisibility = !hideBanner && bannerType != BannerType.None ? Visibility.Visible : Visibility.Collapsed;
      if (bannerType == BannerType.None)
        return;
      Banner banner = BannerCollection.Instance.Find((Predicate<Banner>) (x => x.BannerType == bannerType));
      displayProductModel.Banner = banner;
      if (banner.BannerType == BannerType.InStore)
      {
        if (titleProduct != null)
          displayProductModel.BannerText = string.Format("{1} {0:M/d}", titleProduct.MerchandiseDate, Resources.ResourceManager.GetString(banner.TextResourceName));
      }
      else
        displayProductModel.BannerText = Resources.ResourceManager.GetString(banner.TextResourceName);
      displayProductModel.BannerBackgroundBrush = frameworkElementToGetStyleFrom.GetBrush(banner.BannerStyleName);
    }

    /// <summary>
    /// The gate for an add attempt. Each check returns true when it has nothing to show or has
    /// already been approved. The first one that returns false has opened a popup, and its continue
    /// callback calls this method again from the top. Checks run in this order: ADA purchase,
    /// mature rating, 4K, sub-platform, purchase, digital code, additional discs. Only when all of
    /// them pass does the code below run.
    /// </summary>
    private static void AddProductToCartIfUserApprovesWarnings(
      AddProductToCartParameters addProductToCartParameters)
    {
      if (addProductToCartParameters == null)
        return;
      LogHelper.Instance.Log(string.Format("Starting AddProductToCartIfUserApprovesWarnings for product id {0}, purchase: {1}", addProductToCartParameters?.TitleProduct?.ProductId, addProductToCartParameters?.IsPurchase));
      if (!BrowseFunctions.CheckForADAPurchaseWarning(addProductToCartParameters) || !BrowseFunctions.CheckForMatureRatingWarning(addProductToCartParameters) || !BrowseFunctions.CheckFor4kWarning(addProductToCartParameters) || !BrowseFunctions.CheckForSubPlatformWarning(addProductToCartParameters) || !BrowseFunctions.CheckForPurchaseWarning(addProductToCartParameters) || !BrowseFunctions.CheckForDigitalCodeWarning(addProductToCartParameters) || !BrowseFunctions.CheckForAdditionalDiscWarning(addProductToCartParameters))
        return;
      // Removes any earlier free-night line first, so the cart keeps at most one free-night item
      // after this add.
      if (addProductToCartParameters.IsBraritoPlusFreeOneNightRental)
        BrowseFunctions.RemoveExistingBraritoPlusFreeOneNightRentalItem();
      // An add counts as the user interaction that starts a timed session, unless one has already
      // started it.
      if (!(Session.Session.Instance?.HasReceivedUserInteractionThatStartsTimedSession ?? false))
        OrchestrationService.StartUserInteraction(SessionStartTriggerActionList.Instance.FindByName(SessionStartTriggerActionConstants.AddProductToCart), AnalyticsSessionType.Unknown);
      // If no item can be created, nothing is added and IsInAddProductFlow stays set, but the
      // navigation steps below still run.
      IRentalShoppingCartTitleItem itemFromTitleProduct = BrowseFunctions.RentalShoppingCartService?.CreateRentalShoppingCartItemFromTitleProduct(addProductToCartParameters.TitleProduct);
      if (itemFromTitleProduct != null)
      {
        itemFromTitleProduct.SourceType = addProductToCartParameters.ItemSourceType;
        // Every new line starts with quantity 1 and an unknown status. Its action follows
        // IsPurchase.
        itemFromTitleProduct.Action = addProductToCartParameters.IsPurchase ? RentalShoppingCartItemAction.Purchase : RentalShoppingCartItemAction.Rent;
        itemFromTitleProduct.Quantity = 1M;
        itemFromTitleProduct.Status = LineItemStatus.UnknownStatus;
        itemFromTitleProduct.OfferCode = PersonalizationFunctions.GetLoyaltyOfferCode(addProductToCartParameters.TitleProduct);
        itemFromTitleProduct.TivoQueryId = PersonalizationFunctions.GetTivoQueryId(addProductToCartParameters.TitleProduct);
        itemFromTitleProduct.PersonalizationTitleTags = PersonalizationFunctions.GetPersonalizationTitleTags(addProductToCartParameters.TitleProduct);
        // The free night is applied only when the parameters ask for it and the free night is
        // still available at this point.
        if (addProductToCartParameters.IsBraritoPlusFreeOneNightRental && BraritoPlusFunctions.IsFreeOneNightRentalAvailable)
          BraritoPlusFunctions.ValidateAndSetFreeOneNightRental(itemFromTitleProduct, false, null);
        BrowseFunctions.RentalShoppingCartService?.CurrentRentalShoppingCart?.AddTitleItem(itemFromTitleProduct, addProductToCartParameters.PricingRecord);
        if (Session.Session.Instance != null)
          Session.Session.Instance.IsInAddProductFlow = false;
      }
      IViewService service = ServiceLocator.Instance.GetService<IViewService>();
      // A carousel add reshows the browse view with the current browse parameters and then clears
      // the carousel marker.
      if (BrowseFunctions.BrowseState?.ProductAddedFromCarousel ?? false)
      {
        OrchestrationService.ViewShow("browse_view", (object) BrowseFunctions.GetBrowseViewparameters());
        BrowseFunctions.BrowseState.ProductAddedFromCarousel = false;
      }
      // True when a recommended-titles popup is anywhere in the stack, not only on top.
      bool flag = service != null && service.Stack.Any<IViewFrameInstance>((Func<IViewFrameInstance, bool>) (vf => vf.ViewFrame?.ViewName == "recommended_titles_popup_view"));
      // An add from the recommended popup, or from product details opened over that popup, unwinds
      // all the way to browse. An add from product details alone only goes back one view.
      if (BrowseFunctions.BrowseState?.ItemAddedFromView == "recommended_titles_popup_view" || BrowseFunctions.BrowseState?.ItemAddedFromView == "product_detail_view" & flag)
      {
        if (service != null)
          service.UnwindToSafe("browse_view", true, (object) "recommended_titles_popup_view");
      }
      else if (BrowseFunctions.BrowseState?.ItemAddedFromView == "product_detail_view" && service != null)
        service.GoBack((object) "Item Added");
      // Adds made from the multi-night pricing popup or the option selection dialog also unwind to
      // browse. These checks are separate ifs, not else branches of the ones above.
      if (BrowseFunctions.BrowseState?.ItemAddedFromView == "multi_night_pricing_popup_view" && service != null)
        service.UnwindToSafe("browse_view", true, (object) "multi_night_pricing_popup_view");
      if (BrowseFunctions.BrowseState?.ItemAddedFromView == "option_selection_dialog_view" && service != null)
        service.UnwindToSafe("browse_view", true, (object) "option_selection_dialog_view");
      // The cart-full message is checked after navigation, so it appears over the view the add
      // returned to.
      if (!(BrowseFunctions.RentalShoppingCartService?.CurrentRentalShoppingCartIsFull ?? false))
        return;
      BrowseFunctions.ShowCartFullMessage();
    }

    /// <summary>
    /// Finds the first cart line flagged as a Brarito+ free night and removes it, logging the
    /// product id. Does nothing when there is no cart or no such line.
    /// </summary>
    private static void RemoveExistingBraritoPlusFreeOneNightRentalItem()
    {
      IRentalShoppingCart rentalShoppingCart = BrowseFunctions.RentalShoppingCartService?.CurrentRentalShoppingCart;
      if (rentalShoppingCart == null)
        return;
      IRentalShoppingCartTitleItem shoppingCartTitleItem = rentalShoppingCart.TitleItems.FirstOrDefault<IRentalShoppingCartTitleItem>((Func<IRentalShoppingCartTitleItem, bool>) (x => x != null && x.IsBraritoPlusFreeOneNightRental));
      if (shoppingCartTitleItem == null)
        return;
      LogHelper.Instance.Log(string.Format("Removing existing Brarito+ free one night rental item product id: {0}", shoppingCartTitleItem.ProductId));
      rentalShoppingCart.RemoveItem((IBaseRentalShoppingCartItem) shoppingCartTitleItem, true);
    }

    /// <summary>
    /// The analytics name depends on whether the app is in ADA accessible mode.
    /// </summary>
    public static BrowseViewParameters GetBrowseViewparameters()
    {
      BrowseViewParameters viewParameters = new BrowseViewParameters();
      viewParameters.ViewAnalyticsName = !ApplicationState.Instance.IsADAAccessible ? "browse_view" : "browse_view_ada_accessible";
      return viewParameters;
    }

    /// <summary>
    /// Opens the recommended-titles popup with up to 6 titles for the product. If no
    /// recommendations exist, or none can be turned into browse items, it shows the "related titles
    /// not found" message instead, with the same dismiss action for both of its callbacks.
    /// </summary>
    public static void ShowRelatedProductsDialog(ITitleProduct selectedProduct)
    {
      IRecommendedTitles recommendedTitlesFor = RecommendedTitlesPopupViewController.GenerateRecommendedTitles(selectedProduct);
      bool flag = false;
      if (recommendedTitlesFor != null && recommendedTitlesFor.Count > 0)
      {
        int maxNumber = 6;
        List<IBrowseItemModel> recommendedTitles = RecommendedTitlesPopupViewController.CreateBrowseItemsFromRecommendedTitles(recommendedTitlesFor, maxNumber);
        if (recommendedTitles != null && recommendedTitles.Count > 0)
        {
          flag = true;
          RecommendedTitlesPopupInfo viewData = new RecommendedTitlesPopupInfo()
          {
            RecommendedTitles = recommendedTitlesFor,
            NumberOfTitlesToShow = maxNumber,
            ShownFromView = "option_selection_dialog_view"
          };
          OrchestrationService.ViewShow("recommended_titles_popup_view", (object) viewData);
        }
      }
      if (flag)
        return;
      // Logs a button press and goes back from the not-found message.
      Action dismissAction = (Action) (() =>
      {
        BrowseFunctions.AnalyticsService?.AddButtonPressEvent("BrowseFunctionsRelatedMoviesGotit", (string) null);
        ServiceLocator.Instance.GetService<IViewService>()?.GoBack((object) "RelatedMoviesGotIt");
      });
      MessagePopupViewController.ShowRelatedTitlesNotFoundMessage(dismissAction, dismissAction);
    }

    /// <summary>
    /// For rentals whose title needs extra discs, blocks the add until every required title is
    /// already in the cart. If one is missing, it shows a popup naming the discs and the combined
    /// one-night price. Purchases, titles with no required titles, and attempts where this warning
    /// has already been shown pass with true.
    /// </summary>
    private static bool CheckForAdditionalDiscWarning(AddProductToCartParameters addProductToCartParameters)
    {
      bool isEnoughMoneyToAddTitleAndAllRequiredTitles = true;
      // A title with two required titles counts as a 3-disc set in the popup title (Count + 1).
      if (!BrowseFunctions._multiDiscWarningShown && !addProductToCartParameters.IsPurchase && (addProductToCartParameters.TitleProduct.RequiredAdditionalTitles?.Count ?? 0) > 0)
      {
        foreach (long requiredAdditionalTitle in addProductToCartParameters.TitleProduct.RequiredAdditionalTitles)
        {
          if (!BrowseFunctions.RentalShoppingCartService.CurrentRentalShoppingCart.HasTitleItem(requiredAdditionalTitle))
          {
            isEnoughMoneyToAddTitleAndAllRequiredTitles = false;
            break;
          }
        }
        if (!isEnoughMoneyToAddTitleAndAllRequiredTitles)
        {
          string title = string.Format(Resources.multi_disc_warning_title, (addProductToCartParameters.TitleProduct.RequiredAdditionalTitles.Count + 1));
          string message = string.Empty;
          IPricingService pricingService = ServiceLocator.Instance.GetService<IPricingService>();
          IDataService dataService = ServiceLocator.Instance.GetService<IDataService>();
          IPricingRecord titleProductPricingRecord = pricingService.GetOneDayProductPricingRecord(addProductToCartParameters.TitleProduct.ProductId);
          // The total is the main title's InitialNight plus each required title's InitialNight,
          // skipping any title without a pricing record. For example, 2.00 plus two required
          // titles at 2.00 gives 6.00, shown as "6.00".
          decimal totalPrice = titleProductPricingRecord.InitialNight;
          foreach (long requiredAdditionalTitle in addProductToCartParameters.TitleProduct.RequiredAdditionalTitles)
          {
            titleProductPricingRecord = pricingService.GetOneDayProductPricingRecord(requiredAdditionalTitle);
            if (titleProductPricingRecord != null)
              totalPrice += titleProductPricingRecord.InitialNight;
          }
          // With several required titles, every name except the last is joined as " A, B". The
          // last name is passed separately so the resource text can place it after the others.
          // With exactly one required title, the 2-disc message gets only that name.
          if (addProductToCartParameters.TitleProduct.RequiredAdditionalTitles.Count > 1)
          {
            string otherTitleNames = "";
            IKioskProduct product;
            for (int index = 0; index < addProductToCartParameters.TitleProduct.RequiredAdditionalTitles.Count - 1; ++index)
            {
              product = (IKioskProduct) null;
              dataService.GetProduct(addProductToCartParameters.TitleProduct.RequiredAdditionalTitles[index], true, out product);
              if (product != null)
              {
                if (index > 0)
                  otherTitleNames += ",";
                otherTitleNames = otherTitleNames + " " + product.ProductName;
              }
            }
            product = (IKioskProduct) null;
            dataService.GetProduct(addProductToCartParameters.TitleProduct.RequiredAdditionalTitles[addProductToCartParameters.TitleProduct.RequiredAdditionalTitles.Count - 1], true, out product);
            string lastTitleName = product != null ? product.ProductName : null;
            message = string.Format(Resources.multi_disc_warning_multiple_disc_message, otherTitleNames, lastTitleName, totalPrice.ToString("0.00"));
          }
          else
          {
            IKioskProduct product = (IKioskProduct) null;
            dataService.GetProduct(addProductToCartParameters.TitleProduct.RequiredAdditionalTitles[addProductToCartParameters.TitleProduct.RequiredAdditionalTitles.Count - 1], true, out product);
            string lastTitleName = product != null ? product.ProductName : null;
            message = string.Format(Resources.multi_disc_warning_2_disc_message, lastTitleName, totalPrice.ToString("0.00"));
          }
          // The flag is set before the popup opens, so when the continue callback re-enters the
          // chain this check returns true at once.
          BrowseFunctions._multiDiscWarningShown = true;
          MessagePopupViewController.ShowMultiDiscAlert(title, message, (Action) (() =>
          {
            if (Session.Session.Instance != null)
              Session.Session.Instance.IsInAddProductFlow = false;
            ServiceLocator.Instance.GetService<IViewService>()?.GoBackSafe("Message view Timed out.");
          }), (Action) (() =>
          {
            // This sets _multiDiscWarningShown, which was already set before the popup opened, so
            // the re-entry below passes this check and the 4K check still runs as usual.
            BrowseFunctions._multiDiscWarningShown = true;
            BrowseFunctions.AnalyticsService?.AddButtonPressEvent("BrowseFunctionsOkay", (string) null);
            // The second GoBackSafe argument is true only for carousel adds, matching the 4K and
            // sub-platform continue callbacks.
            ServiceLocator.Instance.GetService<IViewService>()?.GoBackSafe("multi_disc_message_view:continue", BrowseFunctions.BrowseState.ProductAddedFromCarousel ? true : false);
            BrowseFunctions.AddProductToCartIfUserApprovesWarnings(addProductToCartParameters);
          }));
        }
      }
      return isEnoughMoneyToAddTitleAndAllRequiredTitles;
    }

    /// <summary>
    /// Under ADA accessible mode, a purchase first shows an ADA popup with the format name,
    /// currency symbol and purchase price, and the add waits until the user continues. The text
    /// reaches the popup through macro service keys, not as arguments.
    /// </summary>
    private static bool CheckForADAPurchaseWarning(AddProductToCartParameters addProductToCartParameters)
    {
      bool isPageFinished = true;
      if (ApplicationState.Instance.IsADAAccessible && !BrowseFunctions._adaPurchaseWarningShown && addProductToCartParameters.IsPurchase)
      {
        isPageFinished = false;
        TitleTypeProperty titleTypeProperty = (TitleTypeProperty) null;
        TitleTypeProperties.Properties.TryGetValue(addProductToCartParameters.TitleProduct.TitleType, out titleTypeProperty);
        // The format name has the game resource appended for games. Trim removes the trailing
        // space left when nothing is appended.
        string source1 = string.Format("{0} {1}", titleTypeProperty?.GetName(Resources.ResourceManager), addProductToCartParameters.TitleProduct.TitleFamily == TitleFamily.Game ? Resources.game : string.Empty).Trim();
        // The price uses the "n2" format, so it always has two decimals with group separators.
        string source2 = string.Format("{0:n2}", addProductToCartParameters.TitleProduct.PurchasePrice);
        string str1 = string.Format(Resources.ada_purchase_price_message, source1, Resources.currency_symbol, source2);
        string abePurchaseMessage = Resources.abe_purchase_price_message;
        string purchasePriceAnnouncement = (string) null;
        // The ABE announcement is set only when its resource text is not empty and ABE is on.
        // Otherwise the macro key gets null.
        if (!string.IsNullOrEmpty(abePurchaseMessage))
          purchasePriceAnnouncement = !ApplicationState.Instance.IsABEOn ? (string) null : string.Format(abePurchaseMessage, source1, Resources.currency_symbol, source2);
        IMacroService service = ServiceLocator.Instance.GetService<IMacroService>();
        if (service != null)
        {
          service["ADAPurchaseWarning:Header"] = str1;
          service["ABEPurchaseMessage:Header"] = purchasePriceAnnouncement;
        }
        MessagePopupViewController.ShowADAPurchaseWarning((Action) (() =>
        {
          if (Session.Session.Instance != null)
            Session.Session.Instance.IsInAddProductFlow = false;
          ServiceLocator.Instance.GetService<IViewService>()?.GoBackSafe("Message view Timed out.");
        }), (Action) (() =>
        {
          if (Session.Session.Instance != null)
            Session.Session.Instance.IsInAddProductFlow = false;
          ServiceLocator.Instance.GetService<IViewService>()?.GoBackSafe("ada_purchase_message_view:hide()");
        }), (Action) (() =>
        {
          BrowseFunctions._adaPurchaseWarningShown = true;
          ServiceLocator.Instance.GetService<IViewService>()?.GoBackSafe("ada_purchase_message_view:continue");
          BrowseFunctions.AddProductToCartIfUserApprovesWarnings(addProductToCartParameters);
        }));
      }
      return isPageFinished;
    }

    /// <summary>
    /// Shows the 4K alert once per value of BrowseState._4kWarningShown. That flag is not reset by
    /// AddProductToCart, so after one approval no later 4K add shows it until BrowseState changes
    /// it.
    /// </summary>
    private static bool CheckFor4kWarning(AddProductToCartParameters addProductToCartParameters)
    {
      bool isPageFinished = true;
      if (addProductToCartParameters.TitleProduct.TitleType == TitleType.FourKBluRay && !BrowseFunctions.BrowseState._4kWarningShown)
      {
        isPageFinished = false;
        IMacroService service = ServiceLocator.Instance.GetService<IMacroService>();
        if (service != null)
        {
          // The header is written to the "MatureWarning:Header" key, which the mature rating check
          // also writes.
          service["MatureWarning:Header"] = Resources.four_k_alert_title;
          service["Bluray:Message"] = Resources.four_k_alert;
        }
        MessagePopupViewController.Show4KAlert((Action) (() =>
        {
          if (Session.Session.Instance != null)
            Session.Session.Instance.IsInAddProductFlow = false;
          ServiceLocator.Instance.GetService<IViewService>()?.GoBackSafe("Message view Timed out.");
        }), (Action) (() =>
        {
          if (Session.Session.Instance != null)
            Session.Session.Instance.IsInAddProductFlow = false;
          BrowseFunctions.AnalyticsService?.AddButtonPressEvent("BrowseFunctionsCancel", (string) null);
          ServiceLocator.Instance.GetService<IViewService>()?.GoBackSafe("4k_message_view:hide()");
        }), (Action) (() =>
        {
          BrowseFunctions.BrowseState._4kWarningShown = true;
          BrowseFunctions.AnalyticsService?.AddButtonPressEvent("BrowseFunctionsGotit", (string) null);
          ServiceLocator.Instance.GetService<IViewService>()?.GoBackSafe("4k_message_view:continue", BrowseFunctions.BrowseState.ProductAddedFromCarousel ? true : false);
          BrowseFunctions.AddProductToCartIfUserApprovesWarnings(addProductToCartParameters);
        }));
      }
      return isPageFinished;
    }

    /// <summary>
    /// When a title has a sub-platform id and a product type id, shows a warning naming the
    /// accessory and platform, and the add waits for the user. If either id cannot be found in the
    /// data service lists, it only logs the failure and returns true, so the add goes on without a
    /// warning.
    /// </summary>
    private static bool CheckForSubPlatformWarning(AddProductToCartParameters addProductToCartParameters)
    {
      bool isPageFinished = true;
      if (!BrowseFunctions._subPlatformWarningShown && (addProductToCartParameters.TitleProduct?.SubPlatformId.HasValue ?? false) && addProductToCartParameters.TitleProduct?.ProductTypeId != null)
      {
        IDataService service = ServiceLocator.Instance.GetService<IDataService>();
        SubPlatform subPlatform = service?.GetSubPlatforms()?.FirstOrDefault<SubPlatform>((Func<SubPlatform, bool>) (x =>
        {
          long subPlatformId1 = x.SubPlatformId;
          long? subPlatformId2 = addProductToCartParameters.TitleProduct.SubPlatformId;
          long valueOrDefault = subPlatformId2.GetValueOrDefault();
          return subPlatformId1 == valueOrDefault & subPlatformId2.HasValue;
        }));
        ProductType productType = service?.GetProductTypes()?.FirstOrDefault<ProductType>((Func<ProductType, bool>) (x => x.ProductTypeId == addProductToCartParameters.TitleProduct.ProductTypeId));
        if (subPlatform != null)
        {
          if (productType != null)
          {
            // Cleans the sub-platform name by removing some words and expanding others. For
            // example, "Move Compatible" becomes "Move " and then "Playstation Move ".
            string str1 = subPlatform.SubPlatformName.Replace("Compatible", string.Empty).Replace("Required", string.Empty).Replace("XboxOne", string.Empty).Replace("PS4 ", string.Empty).Replace("Move", "Playstation Move").Replace("Eye Camera", "Playstation Eye Camera");
            // The leading newline puts the accessory text on its own line inside the warning
            // message.
            string subPlatformName = string.Format("\n{0}{1} {2}", str1, Resources.subplatform_for, productType?.ProductTypeName);
            isPageFinished = false;
            IMacroService service1 = ServiceLocator.Instance.GetService<IMacroService>();
            if (service1 != null)
            {
              service1["Subplatform:Header"] = Resources.subplatform_warning_title;
              service1["Subplatform:Message"] = string.Format(Resources.subplatform_warning, subPlatformName);
            }
            MessagePopupViewController.ShowSubPlatformWarning((Action) (() =>
            {
              if (Session.Session.Instance != null)
                Session.Session.Instance.IsInAddProductFlow = false;
              ServiceLocator.Instance.GetService<IViewService>()?.GoBackSafe("Message view Timed out.");
            }), (Action) (() =>
            {
              if (Session.Session.Instance != null)
                Session.Session.Instance.IsInAddProductFlow = false;
              ServiceLocator.Instance.GetService<IViewService>()?.GoBackSafe("subplatform_message_view:hide()");
            }), (Action) (() =>
            {
              BrowseFunctions._subPlatformWarningShown = true;
              ServiceLocator.Instance.GetService<IViewService>()?.GoBackSafe("subplatform_message_view:continue", BrowseFunctions.BrowseState.ProductAddedFromCarousel ? true : false);
              BrowseFunctions.AddProductToCartIfUserApprovesWarnings(addProductToCartParameters);
            }));
          }
          else
            LogHelper.Instance.Log("Error: Unable to find product type with id {0}", (object) addProductToCartParameters.TitleProduct.ProductTypeId);
        }
        else
          LogHelper.Instance.Log("Error: Unable to find subPlatorm with id {0}", (object) addProductToCartParameters.TitleProduct.SubPlatformId);
      }
      return isPageFinished;
    }

    /// <summary>
    /// Shows the purchase warning once per add attempt for purchases. Product id 1139 is excluded,
    /// and product type 17 is left to CheckForDigitalCodeWarning, which fires on that same type id.
    /// </summary>
    private static bool CheckForPurchaseWarning(AddProductToCartParameters addProductToCartParameters)
    {
      bool isPageFinished = true;
      if (!BrowseFunctions._purchaseWarningShown && addProductToCartParameters.IsPurchase && addProductToCartParameters.TitleProduct.ProductId != 1139L && addProductToCartParameters.TitleProduct.ProductTypeId != 17)
      {
        isPageFinished = false;
        IMacroService service = ServiceLocator.Instance.GetService<IMacroService>();
        if (service != null)
        {
          service["PurchaseWarning:Header"] = Resources.products_used;
          service["PurchaseWarning:Message"] = Resources.purchase_warning;
        }
        MessagePopupViewController.ShowPurchaseWarning((Action) (() =>
        {
          if (Session.Session.Instance != null)
            Session.Session.Instance.IsInAddProductFlow = false;
          ServiceLocator.Instance.GetService<IViewService>()?.GoBackSafe("Message view Timed out.");
        }), (Action) (() =>
        {
          if (Session.Session.Instance != null)
            Session.Session.Instance.IsInAddProductFlow = false;
          ServiceLocator.Instance.GetService<IViewService>()?.GoBackSafe("purchase_message_view:hide()");
        }), (Action) (() =>
        {
          BrowseFunctions._purchaseWarningShown = true;
          ServiceLocator.Instance.GetService<IViewService>()?.GoBackSafe("purchase_message_view:continue");
          BrowseFunctions.AddProductToCartIfUserApprovesWarnings(addProductToCartParameters);
        }));
      }
      return isPageFinished;
    }

    /// <summary>
    /// Shows the digital code alert for product type 17, whether rented or purchased. Here the
    /// continue action is the second callback, and cancel and timeout are the first and third.
    /// </summary>
    private static bool CheckForDigitalCodeWarning(AddProductToCartParameters addProductToCartParameters)
    {
      bool isPageFinished = true;
      if (!BrowseFunctions._digitalCodeWarningShown && addProductToCartParameters.TitleProduct.ProductTypeId == 17)
      {
        isPageFinished = false;
        MessagePopupViewController.ShowDigitalCodeAlert((Action) (() =>
        {
          if (Session.Session.Instance != null)
            Session.Session.Instance.IsInAddProductFlow = false;
          BrowseFunctions.AnalyticsService?.AddButtonPressEvent("BrowseFunctionsCancelDigitalCodeIncart", (string) null);
          ServiceLocator.Instance.GetService<IViewService>()?.GoBackSafe("Digital Code alert back button");
        }), (Action) (() =>
        {
          BrowseFunctions._digitalCodeWarningShown = true;
          BrowseFunctions.AnalyticsService?.AddButtonPressEvent("BrowseFunctionsOkDigitalCodeIncart", (string) null);
          ServiceLocator.Instance.GetService<IViewService>()?.GoBackSafe("Digital Code alert ok button");
          BrowseFunctions.AddProductToCartIfUserApprovesWarnings(addProductToCartParameters);
        }), (Action) (() =>
        {
          if (Session.Session.Instance != null)
            Session.Session.Instance.IsInAddProductFlow = false;
          ServiceLocator.Instance.GetService<IViewService>()?.GoBackSafe("Digital Code alert time out");
        }));
      }
      return isPageFinished;
    }

    /// <summary>
    /// For the rating ids that isMatureRating lists, shows a mature warning the first time per
    /// title family. Movie and game approvals are tracked by separate BrowseState flags that
    /// AddProductToCart does not reset. Titles in other families, or with other ratings, pass with
    /// true.
    /// </summary>
    private static bool CheckForMatureRatingWarning(AddProductToCartParameters addProductToCartParameters)
    {
      bool isPageFinished = true;
      if (addProductToCartParameters.TitleProduct != null)
      {
        long? ratingId1 = addProductToCartParameters.TitleProduct.RatingId;
        bool isMatureRating = ratingId1 == 8L || ratingId1 == 18L || ratingId1 == 20L || ratingId1 == 21L;
        if (isMatureRating && (!BrowseFunctions.BrowseState.MovieMatureWarningShown && addProductToCartParameters.TitleProduct.TitleFamily == TitleFamily.Movie || !BrowseFunctions.BrowseState.MatureGameWarningShown && addProductToCartParameters.TitleProduct.TitleFamily == TitleFamily.Game))
        {
          isPageFinished = false;
          List<string> searchForAndRemoveEndingTextList = new List<string>();
          searchForAndRemoveEndingTextList.Add(addProductToCartParameters.TitleProduct.TitleFamily.ToString());
          searchForAndRemoveEndingTextList.Add("matureWarning");
          Ratings result = Ratings.None;
          ratingId1 = addProductToCartParameters.TitleProduct?.RatingId;
          // The numeric rating id is parsed into the Ratings enum by its number. A null id gives
          // an empty string, the parse fails, and the rating stays None with no properties.
          string str = ratingId1.HasValue ? ratingId1.GetValueOrDefault().ToString() : null;
          if (str == null)
            str = string.Empty;
          Enum.TryParse<Ratings>(str, out result);
          RatingsProperty ratingsProperty = result != Ratings.None ? RatingsProperties.Properties[result] : (RatingsProperty) null;
          IMacroService service = ServiceLocator.Instance.GetService<IMacroService>();
          if (service != null)
          {
            if (addProductToCartParameters.TitleProduct.TitleFamily == TitleFamily.Movie)
            {
              string str1 = Resources.mature_movie_warning;
              string str2 = string.Format(str1, ratingsProperty?.Name);
              service["MatureWarning:Header"] = string.Format(Resources.esrb_mature_name, ratingsProperty?.Name);
              service["MatureWarning:Message"] = str2;
              // The text-to-speech copy replaces "OK" with "Enter" in the displayed message.
              service["MatureWarning:TTSMessage"] = str2.Replace("OK", "Enter");
            }
            else if (addProductToCartParameters.TitleProduct.TitleFamily == TitleFamily.Game)
            {
              string origin = Resources.mature_game_warning;
              // Every "M" in the formatted game message is replaced with the esrb_mature resource,
              // not only a standalone rating letter.
              string str3 = string.Format(origin, ratingsProperty?.Name).Replace("M", Resources.esrb_mature);
              service["MatureWarning:Header"] = string.Format(Resources.esrb_mature_game_name, ratingsProperty?.Code);
              service["MatureWarning:Message"] = str3;
              service["MatureWarning:TTSMessage"] = str3.Replace("OK", "Enter");
            }
          }
          MessagePopupViewController.ShowMatureWarning((Action) (() =>
          {
            if (Session.Session.Instance != null)
              Session.Session.Instance.IsInAddProductFlow = false;
            ServiceLocator.Instance.GetService<IViewService>()?.GoBackSafe("Message view Timed out.");
          }), (Action) (() =>
          {
            if (Session.Session.Instance != null)
              Session.Session.Instance.IsInAddProductFlow = false;
            ServiceLocator.Instance.GetService<IViewService>()?.GoBackSafe("rrated_message_view:hide()");
          }), (Action) (() =>
          {
            // Only the flag for the title's own family is set, so approving a movie does not skip
            // the warning for a mature game.
            if (addProductToCartParameters.TitleProduct.TitleFamily == TitleFamily.Movie)
              BrowseFunctions.BrowseState.MovieMatureWarningShown = true;
            else if (addProductToCartParameters.TitleProduct.TitleFamily == TitleFamily.Game)
              BrowseFunctions.BrowseState.MatureGameWarningShown = true;
            ServiceLocator.Instance.GetService<IViewService>()?.GoBackSafe("rrated_message_view:continue");
            BrowseFunctions.AddProductToCartIfUserApprovesWarnings(addProductToCartParameters);
          }), searchForAndRemoveEndingTextList);
        }
      }
      return isPageFinished;
    }

    /// <summary>
    /// Services and BrowseState are resolved on each access, never cached, so they follow whatever
    /// the locator or session holds at that moment.
    /// </summary>
    private static IAnalyticsService AnalyticsService => ServiceLocator.Instance.GetService<IAnalyticsService>();

    /// <summary>
    /// False when there is no session or browse state, because the null-propagated comparison is
    /// false.
    /// </summary>
    public static bool IsPurchase => Session.Session.Instance?.BrowseState?.BrowseMode == BrowseViewFilter.Purchase;

    private static IRentalShoppingCartService RentalShoppingCartService => ServiceLocator.Instance.GetService<IRentalShoppingCartService>();

    private static IBrowseState BrowseState => Session.Session.Instance.BrowseState;

    public static bool IsBraritoPlusBrowseMode => BrowseFunctions.BrowseState?.BrowseMode == BrowseViewFilter.BraritoPlusBrowseOption;

    public static BrowseViewFilter GetBrowseMode() => BrowseFunctions.GetBrowseMode(BrowseFunctions.BrowseState.TitleType);

    /// <summary>
    /// Brarito+ browse mode overrides title type. Otherwise Curbside titles browse as purchases and
    /// everything else as rentals.
    /// </summary>
    public static BrowseViewFilter GetBrowseMode(TitleType titleType) => !BrowseFunctions.IsBraritoPlusBrowseMode ? (titleType == TitleType.Curbside ? BrowseViewFilter.Purchase : BrowseViewFilter.Rent) : BrowseViewFilter.BraritoPlusBrowseOption;

    /// <summary>
    /// Returns the lowest purchase price among the sellable, in-stock products, or an empty string
    /// if there are none. A rollup looks at its kiosk products. A "+" is added when the prices
    /// differ. For example, 4.99 and 9.99 give "$4.99+". If a discount function returns 0 or less,
    /// the free-offer text is returned.
    /// </summary>
    public static string GetPurchasePriceText(
      ITitleProduct titleProduct,
      Func<Decimal, Decimal> discountedPriceCalc = null)
    {
      List<ITitleProduct> source = !(titleProduct is ITitleRollupProduct) ? new List<ITitleProduct>()
      {
        titleProduct
      } : ((ITitleRollupProduct) titleProduct).KioskProducts;
      List<ITitleProduct> list = source.Where<ITitleProduct>((Func<ITitleProduct, bool>) (tp => tp.IsSellableAndInStock)).ToList<ITitleProduct>();
      if (list.Count == 0)
        return string.Empty;
      Decimal price = list.Min<ITitleProduct>((Func<ITitleProduct, Decimal>) (tp => tp.PurchasePrice));
      bool isSinglePrice = list.Count == 1 || list.All<ITitleProduct>((Func<ITitleProduct, bool>) (tp => tp.PurchasePrice == price));
      if (discountedPriceCalc != null)
      {
        Decimal discountedPrice = discountedPriceCalc(price);
        if (discountedPrice > 0M)
          return string.Format("${0:F2}{1}", discountedPrice, isSinglePrice ? "" : "+");
        return Resources.offer_info_free;
      }
      return string.Format("${0:F2}{1}", price, isSinglePrice ? "" : "+");
    }

    /// <summary>
    /// Subscription items need a confirmation popup, and only its remove callback takes them out
    /// and sets SubscriptionRemoved. Any other item is removed at once. Nothing happens when there
    /// is no current cart.
    /// </summary>
    public static void PromptToRemoveItem(
      IBaseRentalShoppingCartItem deleteRentalShoppingCartItem,
      bool userRemoved = true)
    {
      IRentalShoppingCart shoppingCart = BrowseFunctions.RentalShoppingCartService.CurrentRentalShoppingCart;
      if (shoppingCart == null)
        return;
      if (deleteRentalShoppingCartItem is IRentalShoppingCartSubscriptionItem)
        MessagePopupViewController.ShowRemoveSubscriptionWarning((Action) (() => OrchestrationService.ViewGoBackSafe("Message view Timed out.")), (Action) (() =>
        {
          BrowseFunctions.AnalyticsService?.AddButtonPressEvent("BrowseFunctionsCancel", (string) null);
          OrchestrationService.ViewGoBackSafe("RemoveSubscriptionFromCart");
        }), (Action) (() =>
        {
          BrowseFunctions.BrowseState.SubscriptionRemoved = true;
          BrowseFunctions.AnalyticsService?.AddButtonPressEvent("BrowseFunctionsRemove", (string) null);
          shoppingCart.RemoveItem(deleteRentalShoppingCartItem, userRemoved);
          OrchestrationService.ViewGoBackSafe("RemoveSubscriptionFromCart");
        }));
      else
        shoppingCart.RemoveItem(deleteRentalShoppingCartItem, userRemoved);
    }

    /// <summary>
    /// Picks the analytics name: a sellable, in-stock title gets a "with buy button" name, with or
    /// without multi-night in it depending on HasMultiNightPrice. A title that is not sellable
    /// keeps the plain multi-night name. The same popup view opens in every case.
    /// </summary>
    public static void AddMultiNightPricedProductToCart(ITitleProduct titleProduct, string shownFromView)
    {
      string viewAnalyticsName = "multi_night_pricing_popup_view";
      if (titleProduct.HasMultiNightPrice && titleProduct.IsSellableAndInStock)
        viewAnalyticsName = "multi_night_pricing_with_buy_button_popup_view";
      else if (!titleProduct.HasMultiNightPrice && titleProduct.IsSellableAndInStock)
        viewAnalyticsName = "non_multi_night_pricing_with_buy_button_popup_view";
      BrowseFunctions.AddMultiNightPricedProductToCart(titleProduct, shownFromView, viewAnalyticsName);
    }

    /// <summary>
    /// Marks the add flow as active before the popup opens, as the other add entry points do.
    /// </summary>
    public static void AddMultiNightPricedProductToCart(
      ITitleProduct titleProduct,
      string shownFromView,
      string viewAnalyticsName)
    {
      if (Session.Session.Instance != null)
        Session.Session.Instance.IsInAddProductFlow = true;
      OrchestrationService.ViewShow("multi_night_pricing_popup_view", (object) new MultiNightPricingPopupInfo()
      {
        TitleProduct = titleProduct,
        ShownFromView = shownFromView,
        ViewAnalyticsName = viewAnalyticsName
      });
    }

    /// <summary>
    /// Opens the format selection popup for a rollup in rental form. UI culture is set before the
    /// popup is shown.
    /// </summary>
    public static void ShowRentalPopupView(
      TitleRollupProduct titleRollupProduct,
      bool isPurchase = false,
      Action cancelAction = null,
      bool showMnp = true,
      Func<Decimal, Decimal> discountedPriceCalc = null,
      bool showPurchaseButton = false)
    {
      if (Session.Session.Instance != null)
        Session.Session.Instance.IsInAddProductFlow = true;
      OrchestrationService.SetCurrentUICulture();
      // Brarito+ browse passes benefit id 2, the same id
      // SetBraritoPlusFreeOneNightRentalOrAddProductToCart treats as the free night.
      OrchestrationService.ViewShow("rental_popup_view", (object) new RentalFormatSelectionViewParameter(titleRollupProduct, isPurchase, cancelAction, showMnp, discountedPriceCalc, BrowseFunctions.IsBraritoPlusBrowseMode ? new int?(2) : new int?(), showPurchaseButton));
    }

    /// <summary>
    /// Same parameter object as the rental popup, but the purchase view never passes a Brarito+
    /// benefit id.
    /// </summary>
    public static void ShowPurchasePopupView(
      TitleRollupProduct titleRollupProduct,
      bool isPurchase,
      Action cancelAction = null,
      bool showMnp = true,
      Func<Decimal, Decimal> discountedPriceCalc = null,
      bool showPurchaseButton = false)
    {
      if (Session.Session.Instance != null)
        Session.Session.Instance.IsInAddProductFlow = true;
      OrchestrationService.SetCurrentUICulture();
      OrchestrationService.ViewShow("purchase_popup_view", (object) new RentalFormatSelectionViewParameter(titleRollupProduct, isPurchase, cancelAction, showMnp, discountedPriceCalc, new int?(), showPurchaseButton));
    }

    /// <summary>
    /// Both messages may be requested in one call. The cart-full one needs the free night to be
    /// available and the already-used one needs it to be spent, so at most one of them appears.
    /// </summary>
    public static void ShowBraritoPlusBrowseWarnings()
    {
      BrowseFunctions.ShowBraritoPlusCartFullMessageIfNeeded();
      BrowseFunctions.ShowBraritoPlusFreeOneNightRentalAlreadyUsedMessageIfNeeded();
    }

    private static void ShowBraritoPlusCartFullMessageIfNeeded()
    {
      // Shown only in Brarito+ browse while the free night is still available but cannot be added.
      if (!BrowseFunctions.IsBraritoPlusBrowseMode || !BraritoPlusFunctions.IsFreeOneNightRentalAvailable || BrowseFunctions.CanAddProductToCart)
        return;
      Action dismissAction = (Action) (() => OrchestrationService.ViewGoBackSafe("BraritoPlusCartFullMessage"));
      MessagePopupViewController.ShowBraritoPlusCartFullMessage(dismissAction, dismissAction);
    }

    /// <summary>
    /// Tier1 subscribers get the Tier1 text. Any other tier, or no tier at all, gets the Tier2
    /// text.
    /// </summary>
    private static void ShowBraritoPlusFreeOneNightRentalAlreadyUsedMessageIfNeeded()
    {
      if (!BrowseFunctions.IsBraritoPlusBrowseMode || BraritoPlusFunctions.IsFreeOneNightRentalAvailable)
        return;
      Action dismissAction = (Action) (() => OrchestrationService.ViewGoBackSafe("BraritoPlusFreeOneNightRentalAlreadyUsedMessage"));
      BraritoPlusSubscriptionTier? subscriptionTier = BraritoPlusFunctions.BraritoPlusSubscriptionTier;
      BraritoPlusSubscriptionTier subscriptionTier1 = BraritoPlusSubscriptionTier.Tier1;
      if (subscriptionTier.GetValueOrDefault() == subscriptionTier1 & subscriptionTier.HasValue)
        MessagePopupViewController.ShowBraritoPlusFreeOneNightRentalAlreadyUsedTier1Message(dismissAction, dismissAction);
      else
        MessagePopupViewController.ShowBraritoPlusFreeOneNightRentalAlreadyUsedTier2Message(dismissAction, dismissAction);
    }

    /// <summary>
    /// A missing service, cart or IsFull value counts as not full.
    /// </summary>
    public static bool IsShoppingCartFull
    {
      get
      {
        bool? nullable = BrowseFunctions.RentalShoppingCartService?.CurrentRentalShoppingCart?.IsFull;
        return nullable.GetValueOrDefault();
      }
    }

    /// <summary>
    /// In Brarito+ browse the limit is the free-night rule, not cart fullness.
    /// </summary>
    public static bool CanAddProductToCart => !BrowseFunctions.IsBraritoPlusBrowseMode ? !BrowseFunctions.IsShoppingCartFull : BraritoPlusFunctions.CanAddBraritoPlusFreeOneNightRental;

    /// <summary>
    /// Builds the "more like this" tiles for a title's product group. The group comes from the
    /// rollup itself or from the title's rollup group id. A related rollup is shown as one tile
    /// when it is in the current browse items and in stock for rent or sale. Otherwise each of its
    /// kiosk products that passes the same tests gets its own tile. If there is no list, an empty
    /// list is returned.
    /// </summary>
    public static List<DisplayProductMoreLikeThisModel> CreateMoreLikeThis(
      ITitleProduct titleProduct,
      Action<IBrowseItemModel> onMoreLikeThisSelected)
    {
      List<DisplayProductMoreLikeThisModel> result = new List<DisplayProductMoreLikeThisModel>();
      ITitleRollupProduct titleRollupProduct = titleProduct as ITitleRollupProduct;
      long k = titleRollupProduct != null ? titleRollupProduct.ProductGroupId : titleProduct.TitleRollupProductGroupId;
      List<long> moreLikeThis = ServiceLocator.Instance.GetService<IKioskClientService>()?.ProductGroups?.GetMoreLikeThis(k);
      if (moreLikeThis == null)
        return result;
      moreLikeThis.ForEach((Action<long>) (eachMoreLikeThis =>
      {
        IDataService service = ServiceLocator.Instance.GetService<IDataService>();
        if (service == null)
          return;
        IKioskProduct kioskProduct;
        service.GetTitleRollupProduct(eachMoreLikeThis, out kioskProduct);
        if (kioskProduct == null || !(kioskProduct is ITitleRollupProduct moreLikeThisTitleRollupProduct))
          return;
        // item.Data is compared by reference, so only the exact objects already in
        // BrowseItemModels qualify.
        if (BrowseFunctions.BrowseState.BrowseItemModels.Any<IBrowseItemModel>((Func<IBrowseItemModel, bool>) (item => item.Data == moreLikeThisTitleRollupProduct)) && (moreLikeThisTitleRollupProduct.IsRentableAndInStock || moreLikeThisTitleRollupProduct.IsSellableAndInStock))
        {
          DisplayProductMoreLikeThisModel moreLikeThisModel = new DisplayProductMoreLikeThisModel()
          {
            Name = moreLikeThisTitleRollupProduct.ProductName,
            Data = (object) moreLikeThisTitleRollupProduct,
            Image = OrchestrationService.GetProductBitmapImage((ITitleProduct) moreLikeThisTitleRollupProduct)
          };
          // Each tile raises the caller's callback when it is selected.
          moreLikeThisModel.OnMoreLikeThisSelected += onMoreLikeThisSelected;
          result.Add(moreLikeThisModel);
        }
        else
          moreLikeThisTitleRollupProduct.KioskProducts?.ForEach((Action<ITitleProduct>) (eachMoreLikeThisKioskProduct =>
          {
            if (!BrowseFunctions.BrowseState.BrowseItemModels.Any<IBrowseItemModel>((Func<IBrowseItemModel, bool>) (item => item.Data == eachMoreLikeThisKioskProduct)) || !eachMoreLikeThisKioskProduct.IsRentableAndInStock && !eachMoreLikeThisKioskProduct.IsSellableAndInStock)
              return;
            DisplayProductMoreLikeThisModel moreLikeThisModel = new DisplayProductMoreLikeThisModel()
            {
              Name = eachMoreLikeThisKioskProduct.ProductName,
              Data = (object) eachMoreLikeThisKioskProduct,
              Image = OrchestrationService.GetProductBitmapImage((ITitleProduct) eachMoreLikeThisKioskProduct)
            };
            moreLikeThisModel.OnMoreLikeThisSelected += onMoreLikeThisSelected;
            result.Add(moreLikeThisModel);
          }));
      }));
      return result;
    }

    /// <summary>
    /// A collection tile of the collections popup: the collection's name over the box art of its
    /// first three available titles.
    /// </summary>
    public static DisplayCollectionModel CreateDisplayCollectionModelFromCollectionProduct(CollectionProduct collectionProduct)
    {
      if (collectionProduct == null)
        return null;
      // A collection with fewer than three titles gets null for the missing positions from
      // ElementAtOrDefault, and a null list is treated as empty.
      List<IKioskProduct> titles = collectionProduct.AvailableKioskProducts ?? new List<IKioskProduct>();
      return new DisplayCollectionModel
      {
        Name = collectionProduct.Name,
        Data = collectionProduct,
        Text = collectionProduct.Name,
        TopImage = OrchestrationService.GetProductBitmapImage(titles.ElementAtOrDefault(0)),
        MiddleImage = OrchestrationService.GetProductBitmapImage(titles.ElementAtOrDefault(1)),
        BottomImage = OrchestrationService.GetProductBitmapImage(titles.ElementAtOrDefault(2))
      };
    }

    public class Constants
    {
      /// <summary>
      /// A mutable static field whose value is the text "ComingSoon".
      /// </summary>
      public static string ComingSoon = nameof (ComingSoon);

      /// <summary>
      /// Timer names as string constants, so that every place using a timer refers to it by the
      /// same name.
      /// </summary>
      public class IdleTimers
      {
        public const string IdleTimerName = "idle_timer";
        public const string KeyboardIdleTimerName = "keyboard_idle_timer";
        public const string ShoppingCartUpdateADAIdleTimerName = "shopping_cart_update_ada_idle_timer";
        public const string OptInViewTimer = "optin_view_timer";
        public const string ReservationNotFoundTimer = "reservation_not_found_timer";
      }
    }
  }
}
