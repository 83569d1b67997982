/*
 * Builds the browse screen's mini cart strip, keeps it current as the cart changes, and handles
 * tile actions for cart removal and coming-soon opt-in. ConfigureMiniCartControl makes a new
 * BrowseControlModel and fills it with tiles. Outside ADA mode the tiles come from cart items
 * through CreateBrowseItemsFromCartItems. In ADA mode they come from the browse products through
 * CreateBrowseItemsFromKioskProducts, which records each fully configured product id in
 * _configuredADAMiniCartBrowseItemModels. CurrentRentalShoppingCart_OnChange rebuilds the strip
 * and re-renders tiles whenever the cart changes, and tile cancel presses go to
 * MiniCartControl_OnCancelDisplayProductModel.
 */
using Newtonsoft.Json.Linq;
using Brarito.Core;
using Brarito.Rental.Model.AutoReturnMonitor;
using Brarito.Rental.Model.AutoReturnMonitor.TransactionLineItem;
using Brarito.Rental.Model.Browse;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.Framework;
using Brarito.Rental.Model.KioskClientService;
using Brarito.Rental.Model.KioskClientService.Subscriptions;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Pricing;
using Brarito.Rental.Model.Session;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.Model.TaxDisclosureService;
using Brarito.Rental.Services.Commands;
using Brarito.Rental.Services.Configuration;
using Brarito.Rental.Services.KioskProduct;
using Brarito.Rental.Services.Receipts;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using Brarito.Rental.UI.Services.Commands;
using Brarito.Rental.UI.Services.Navigation;
using Brarito.Rental.UI.Views;
using Brarito.REDS.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using static Brarito.Rental.Services.Controllers.TitleRollupUtilities;

namespace Brarito.Rental.Services.Controllers
{
  using Configuration = Brarito.Rental.Services.Configuration.Configuration;
  using Banner = Brarito.Rental.Model.Profile.Banner;

  public partial class BrowseViewController : BaseViewController
  {
    /// <summary>
    /// Toggles the coming-soon opt-in for a title. With no saved email it opens the email keyboard,
    /// and Continue then stores the email, adds the product and unwinds to browse_view. With an
    /// email already saved it adds the product if absent or removes it if present, then re-renders
    /// the tile.
    /// </summary>
    private static void ProcessComingSoonOptin(IBrowseItemModel browseItemModel)
    {
      // data stays typed as IKioskProduct for the tile refresh at the end; titleProduct is null
      // for non-title products, which ends the method.
      IKioskProduct data = browseItemModel.Data as IKioskProduct;
      ITitleProduct titleProduct = data as ITitleProduct;
      IComingSoonOptinInfo comingSoonOptInInfo = BaseViewController.RentalShoppingCartService?.CurrentRentalShoppingCart?.ComingSoonOptInInfo;
      if (titleProduct == null || comingSoonOptInInfo == null)
        return;
      if (string.IsNullOrEmpty(comingSoonOptInInfo.EmailAddress))
      {
        OrchestrationService.ViewShow("keyboard_email_coming_soon_view", new KeyboardInfo()
        {
          MaxLength = 64,
          KeyboardText = comingSoonOptInInfo.EmailAddress,
          CancelAction = (() => BaseViewController.GetViewService()?.GoBack("go back")),
          IsValidEntry = new Predicate<string>(ValidationServices.IsValidEmailAddress),
          ContinueAction = (keyboardText =>
          {
            // Checked again because this lambda runs later, when the keyboard's Continue fires,
            // not when the view is shown.
            if (comingSoonOptInInfo == null || BaseViewController.GetViewService() == null)
              return;
            comingSoonOptInInfo.EmailAddress = keyboardText;
            comingSoonOptInInfo.AddProduct(titleProduct.ProductId);
            BaseViewController.GetViewService().UnwindTo("browse_view", true, "KeyboardView: KeyboardMode.EMAIL_COMING_SOON  - NEXT button");
          })
        });
      }
      else
      {
        // A null OptInItems list counts as not found, so the product is added in that case.
        if (comingSoonOptInInfo.OptInItems?.FirstOrDefault(x => x.ItemId == titleProduct.ProductId) == null)
          comingSoonOptInInfo.AddProduct(titleProduct.ProductId);
        else
          comingSoonOptInInfo.RemoveProduct(titleProduct.ProductId);
        // Only DisplayProductModel tiles are re-rendered to reflect the new opt-in state; other
        // item models are left as they are.
        if (!(browseItemModel is DisplayProductModel model))
          return;
        BrowseViewController.ConfigureDisplayProductModel(data, model, false, BrowseViewController.GetDisplayProductModelConstants());
      }
    }

    /// <summary>
    /// Overload that fetches the current BrowseViewModel; a null model makes the called overload
    /// return without changes.
    /// </summary>
    private static void ConfigureMiniCartControl() => BrowseViewController.ConfigureMiniCartControl(BaseViewController.GetViewModel<BrowseViewModel>());

    /// <summary>
    /// Each call creates a new BrowseControlModel and replaces MiniCartControlModel, so the tiles
    /// and event handlers are built again from the current cart and mode.
    /// </summary>
    private static void ConfigureMiniCartControl(BrowseViewModel browseViewModel)
    {
      if (browseViewModel == null)
        return;
      // Runs before any Resources text is read in this method.
      OrchestrationService.SetCurrentUICulture();
      BrowseControlModel browseControlModel = new BrowseControlModel();
      browseControlModel.OnAddBrowseItemModel += new BrowseItemModelEvent(BrowseProductControl_OnAddDisplayProductModel);
      browseControlModel.BackgroundColor = Colors.Transparent;
      browseControlModel.ShowBorderItems = false;
      browseControlModel.PageNumberVisibility = Visibility.Collapsed;
      browseControlModel.BorderShadowVisibility = Visibility.Collapsed;
      // ADA mode adds a 20-unit bottom margin below the two-row strip.
      browseControlModel.Margin = BaseViewController.IsADAMode ? new Thickness(0.0, 0.0, 0.0, 20.0) : new Thickness(0.0, 0.0, 0.0, 0.0);
      browseControlModel.BrowseItemMargin = new Thickness(0.0, 12.0, 0.0, 0.0);
      browseControlModel.RowCount = BaseViewController.IsADAMode ? 2 : 1;
      // BraritoPlus browse outside ADA mode uses 4 columns. ADA mode uses 6 columns unless
      // Show10Titles is set; every other case uses 5.
      browseControlModel.ColumnCount = BrowseFunctions.IsBraritoPlusBrowseMode && !BaseViewController.IsADAMode ? 4 : (!Configuration.Instance.KioskSession.Browse.Show10Titles && BaseViewController.IsADAMode ? 6 : 5);
      // Slot count: ADA with Show10Titles gives 10 (2 rows × 5 columns), ADA without it gives 12
      // (2 rows × 6 columns), and non-ADA gives 5 slots in one row.
      int num = BaseViewController.IsADAMode ? (Configuration.Instance.KioskSession.Browse.Show10Titles ? 10 : 12) : 5;
      for (int index = 0; index < num; ++index)
        browseControlModel.BrowseControls.Add((Control) new DisplayProductWithCommandsUserControl()
        {
          // Names are 1-based, e.g. minicart_product_1 through minicart_product_5 outside ADA
          // mode.
          Name = string.Format("minicart_product_{0}", (index + 1)),
          HorizontalAlignment = HorizontalAlignment.Center,
          VerticalAlignment = VerticalAlignment.Center
        });
      // A tile's cancel button routes here; the handler matches the tile's Data against the live
      // cart and prompts for removal.
      browseControlModel.OnCancelBrowseItemModel += new BrowseItemModelEvent(MiniCartControl_OnCancelDisplayProductModel);
      if (BaseViewController.IsADAMode)
      {
        // In ADA mode the strip lists browse products rather than cart items. With page 1 and num
        // visible slots, indexes 0 to 3×num−1 are fully configured, e.g. the first 36 with 12
        // slots. Under Alpha sort every product is configured and alpha group headers are added.
        browseControlModel.BrowseItems = BrowseViewController.CreateBrowseItemsFromKioskProducts(BaseViewController.ApplicationState.BrowseProducts, BrowseViewController.BrowseState?.BrowseSelectedSort == BrowseSelectedSort.Alpha, true, num, 1, BrowseViewController._configuredADAMiniCartBrowseItemModels);
        browseControlModel.SetPageNumber(BrowseViewController.BrowseState.PageNumber, PageChangeSource.Code);
      }
      else
        browseControlModel.BrowseItems = BrowseViewController.CreateBrowseItemsFromCartItems(BrowseFunctions.IsBraritoPlusBrowseMode);
      browseViewModel.MiniCartControlModel = browseControlModel;
      browseViewModel.MiniCartVisibility = Visibility.Visible;
      browseViewModel.EmptyCartSpacesVisibility = BaseViewController.IsADAMode ? Visibility.Collapsed : Visibility.Visible;
      // The add-item prompt shows only outside ADA and BraritoPlus modes and only when the cart
      // count is 0. A missing cart or null count also reads as 0, so the prompt shows.
      browseViewModel.EmptyCartAddItemMessageVisibility = !BaseViewController.IsADAMode && !BrowseFunctions.IsBraritoPlusBrowseMode ? ((BaseViewController.RentalShoppingCartService?.CurrentRentalShoppingCart?.Count).GetValueOrDefault() != 0 ? Visibility.Collapsed : Visibility.Visible) : Visibility.Collapsed;
      var rdpsubTier = Brarito.Rental.Model.KioskClientService.Subscriptions.BraritoPlusSubscriptionTier.Tier1;
      // The Tier1 text is used only when a tier is set and equals Tier1; a null tier or any other
      // tier gets the tier2 text.
      string braritoPlusUnavailableMessage = BraritoPlusFunctions.BraritoPlusSubscriptionTier.GetValueOrDefault() == rdpsubTier && BraritoPlusFunctions.BraritoPlusSubscriptionTier.HasValue ? Resources.brarito_plus_mini_cart_unavailable_tier1_message_text : Resources.brarito_plus_mini_cart_unavailable_tier2_message_text;
      // When the free rental is available the text is the selected title if it is already in the
      // cart, else the empty or full message depending on CanAddProductToCart; otherwise the
      // unavailable text from above is used.
      browseViewModel.BraritoPlusMiniCartMessageText = BraritoPlusFunctions.IsFreeOneNightRentalAvailable ? ((BaseViewController.RentalShoppingCartService?.CurrentRentalShoppingCart?.HasBraritoPlusFreeOneNightRentalSelected).GetValueOrDefault() ? Resources.brarito_plus_mini_cart_title_selected : (BrowseFunctions.CanAddProductToCart ? Resources.brarito_plus_mini_cart_empty_message_text : Resources.brarito_plus_mini_cart_full_message_text)) : braritoPlusUnavailableMessage;
      browseViewModel.BraritoPlusMiniCartVisiblity = BrowseFunctions.IsBraritoPlusBrowseMode && !BaseViewController.IsADAMode ? Visibility.Visible : Visibility.Collapsed;
      browseViewModel.BraritoPlusEmptyCartSpaceVisiblity = BrowseFunctions.IsBraritoPlusBrowseMode && BraritoPlusFunctions.IsFreeOneNightRentalAvailable ? Visibility.Visible : Visibility.Collapsed;
      browseViewModel.AddToCartLabel1Text = Resources.add_to_cart_label1;
      browseViewModel.AddToCartLabel2Text = Resources.add_to_cart_label2;
    }

    /// <summary>
    /// Tile Data here is the cart item set in CreateBrowseItemsFromCartItems, so matching by
    /// product id or subscription product finds the live entry in the current cart.
    /// </summary>
    private static void MiniCartControl_OnCancelDisplayProductModel( IBrowseItemModel browseItemModel, object parameter)
    {
      if (browseItemModel == null)
        return;
      IRentalShoppingCartTitleItem cartTitleItem = browseItemModel.Data as IRentalShoppingCartTitleItem;
      IRentalShoppingCartSubscriptionItem cartSubscriptionItem = browseItemModel.Data as IRentalShoppingCartSubscriptionItem;
      IRentalShoppingCart rentalShoppingCart = BaseViewController.RentalShoppingCartService?.CurrentRentalShoppingCart;
      // Only title and subscription cart items can be removed; any other Data type is ignored.
      if (rentalShoppingCart == null || cartTitleItem == null && cartSubscriptionItem == null)
        return;
      // When cartTitleItem is null, productId1 has no value and no title item matches, so the
      // search falls through to the subscription items.
      IBaseRentalShoppingCartItem forRemoval = (IBaseRentalShoppingCartItem) rentalShoppingCart.TitleItems.FirstOrDefault(x =>
      {
        long productId = x.ProductId;
        long? productId1 = cartTitleItem?.ProductId;
        long valueOrDefault = productId1.GetValueOrDefault();
        return productId == valueOrDefault && productId1.HasValue;
      }) ?? rentalShoppingCart.SubscriptionItems.FirstOrDefault(x =>
      {
        if (x == null)
          return false;
        // Subscriptions match by CompareTo returning 0 against the tile's subscription product.
        return x.SubscriptionProduct.CompareTo(cartSubscriptionItem?.SubscriptionProduct) == 0;
      });
      if (forRemoval == null)
        return;
      // The analytics event is logged before the prompt; confirming and removing the item are left
      // to PromptToRemoveItem.
      BaseViewController.AnalyticsService?.AddButtonPressEvent("BrowseShoppingCartRemoveItem");
      BrowseFunctions.PromptToRemoveItem(forRemoval);
    }

    /// <summary>
    /// Runs on each cart change. The strip is rebuilt only outside ADA mode, since the ADA strip
    /// shows browse products. Then the checkout bar, the ADA top menu, tile states and the browse
    /// message popup are refreshed in that order.
    /// </summary>
    private static void CurrentRentalShoppingCart_OnChange( IRentalShoppingCart rentalShoppingCart)
    {
      BrowseViewModel viewModel = BaseViewController.GetViewModel<BrowseViewModel>();
      if (viewModel == null)
        return;
      if (!BaseViewController.IsADAMode)
        BrowseViewController.ConfigureMiniCartControl(viewModel);
      BrowseViewController.ConfigureCheckOutBar(viewModel);
      if (BaseViewController.IsADAMode)
        BrowseViewController.ConfigureTopMenu(viewModel);
      if (viewModel.BrowseProductControlModel?.BrowseItems != null)
      {
        // Browse tiles are re-rendered so their add or in-cart state follows the cart. In ADA mode
        // the mini cart tiles are also refreshed with isADAMiniCart set.
        BrowseViewController.UpdateDisplayProductModels(viewModel.BrowseProductControlModel.BrowseItems, false);
        if (BaseViewController.IsADAMode)
          BrowseViewController.UpdateDisplayProductModels(viewModel.MiniCartControlModel.BrowseItems, true);
      }
      // The browse message popup closes once the cart holds at least one item; a null count leaves
      // it open. It is then reconfigured in either case.
      if (BrowseViewController.BrowseState.ShowingBrowseMessagePopup && rentalShoppingCart != null)
      {
        int? count = rentalShoppingCart.Count;
        int num = 0;
        if (count.GetValueOrDefault() > num && count.HasValue)
          BrowseViewController.CloseBrowseMessagePopupUserControl();
      }
      BrowseViewController.ConfigureBrowseMessagePopupUserControl(viewModel);
    }

    /// <summary>
    /// One constants object is shared by every tile in the pass. Items that are not
    /// DisplayProductModel, such as alpha group headers, are skipped.
    /// </summary>
    private static void UpdateDisplayProductModels( List<IBrowseItemModel> displayProductModels, bool isADAMiniCart = false)
    {
      DisplayProductModelConstants displayProductConstants = BrowseViewController.GetDisplayProductModelConstants();
      foreach (IBrowseItemModel displayProductModel in displayProductModels)
      {
        if (displayProductModel is DisplayProductModel model)
          BrowseViewController.ConfigureDisplayProductModel(model.Data as IKioskProduct, model, isADAMiniCart, displayProductConstants);
      }
    }

    /// <summary>
    /// Builds one cart-strip tile per cart item. When onlyBraritoPlusFreeOneNightRental is set,
    /// only title items flagged as the free one-night rental are kept.
    /// </summary>
    private static List<IBrowseItemModel> CreateBrowseItemsFromCartItems( bool onlyBraritoPlusFreeOneNightRental)
    {
      List<IBrowseItemModel> itemsFromCartItems = new List<IBrowseItemModel>();
      IRentalShoppingCart rentalShoppingCart = BaseViewController.RentalShoppingCartService?.CurrentRentalShoppingCart;
      // If the cart or the data service is missing, an empty list is returned and the strip shows
      // no tiles.
      IDataService service = ServiceLocator.Instance.GetService<IDataService>();
      if (rentalShoppingCart != null && service != null)
      {
        foreach (IBaseRentalShoppingCartItem shoppingCartItem in rentalShoppingCart.Items)
        {
          IKioskProduct product = null;
          IRentalShoppingCartTitleItem cartTitleItem = shoppingCartItem as IRentalShoppingCartTitleItem;
          IRentalShoppingCartSubscriptionItem cartSubscriptionItem = shoppingCartItem as IRentalShoppingCartSubscriptionItem;
          // Title items are resolved through the data service, while subscription items carry
          // their product directly. Other item kinds leave product null and are dropped at the
          // product check below.
          if (cartTitleItem != null)
            service.GetProduct(cartTitleItem.ProductId, true, out product);
          else if (cartSubscriptionItem != null)
            product = cartSubscriptionItem.SubscriptionProduct;
          if (!onlyBraritoPlusFreeOneNightRental || cartTitleItem != null && cartTitleItem != null && cartTitleItem.IsBraritoPlusFreeOneNightRental)
          {
            if (product != null)
            {
              // Data holds the cart item, not the product; the cancel handler depends on this to
              // find the entry to remove.
              DisplayProductModel displayProductModel = new DisplayProductModel()
              {
                Name = product.ProductName,
                Data = (object) shoppingCartItem,
                Image = OrchestrationService.GetProductBitmapImage(product)
              };
              displayProductModel.ConfigureForMiniCart();
              // In title marketing mode the item with Sequence Zero has no cancel button, so it
              // can't be removed from the strip.
              displayProductModel.MiniCartCancelButtonVisibility = BrowseViewController.InTitleMarketingMode && shoppingCartItem.Sequence == RentalShoppingCartItemSequence.Zero ? Visibility.Collapsed : Visibility.Visible;
              IKioskProduct product1 = null;
              // A second lookup with the flag false; its result is used only for the MDVProduct
              // banner checks.
              if (cartTitleItem != null)
                service.GetProduct(cartTitleItem.ProductId, false, out product1);
              // Banner priority: an Update action first, then an MDV product, then a subscription,
              // else none. FirstOrDefault gives null if the collection has no banner of that type,
              // which hides the banner.
              bool flag = shoppingCartItem.Action == RentalShoppingCartItemAction.Update;
              if (flag)
                displayProductModel.Banner = BannerCollection.Instance.FirstOrDefault(x => x.BannerType == BannerType.Update);
              else if (product1 is MDVProduct)
                displayProductModel.Banner = BannerCollection.Instance.FirstOrDefault(x => x.BannerType == BannerType.BonusMDV);
              else if ((cartSubscriptionItem != null ? cartSubscriptionItem.SubscriptionProduct : null) != null)
                displayProductModel.Banner = BannerCollection.Instance.FirstOrDefault(x => x.BannerType == BannerType.BraritoPlus);
              else
                displayProductModel.Banner = (Banner) null;
              displayProductModel.BannerVisibility = displayProductModel.Banner == null ? Visibility.Collapsed : Visibility.Visible;
              if (flag && displayProductModel.Banner != null)
                displayProductModel.BannerText = Resources.ResourceManager.GetString(displayProductModel.Banner.TextResourceName);
              else if (product1 is MDVProduct && displayProductModel.Banner != null)
                displayProductModel.BannerText = string.Format("{1} {0}", Resources.ResourceManager.GetString(displayProductModel.Banner.TextResourceName), ((MDVProduct) product1).TitleProducts.Count);
              else if (cartSubscriptionItem != null && displayProductModel.Banner != null)
                displayProductModel.BannerText = Resources.ResourceManager.GetString(displayProductModel.Banner.TextResourceName);
              else
                displayProductModel.BannerText = (string) null;
              // The brush is looked up from the banner's style name only when one of the three
              // banner cases produced a banner.
              displayProductModel.BannerBackgroundBrush = (flag || product1 is MDVProduct || cartSubscriptionItem != null) && displayProductModel.Banner != null ? WPFFunctions.GetBrush(BaseViewController.GetViewUserControl(), displayProductModel.Banner.BannerStyleName) : (Brush) null;
              itemsFromCartItems.Add((IBrowseItemModel) displayProductModel);
            }
          }
        }
      }
      return itemsFromCartItems;
    }

    /// <summary>
    /// Builds a new object on each call, reading resources, styles, services and configuration at
    /// that moment. IsInCartBrowse is true only when a cart exists whose promo offer was made and
    /// not cancelled.
    /// </summary>
    private static DisplayProductModelConstants GetDisplayProductModelConstants()
    {
      return new DisplayProductModelConstants()
      {
        StarringLabel = Resources.starring_label,
        GenresLabel = Resources.title_details_genres_text,
        OneNightPriceLabel = Resources.one_night_price_label,
        OneNightReturnTimeLabel = Resources.return_time_label,
        MultiNightPriceLabel = Resources.multi_night_price_label,
        MultiNightReturnTimeLabel = Resources.return_time_label,
        BuyText = Resources.title_detail_buy,
        TitleDetailFormatButtonTextValues = new TitleDetailFormatRentalButtonTextValues(),
        Add = Resources.add,
        ComingSoonLabel = Resources.coming_label,
        OutOfStockLine1Text = Resources.out_of_stock_line1,
        OutOfStockLine2Text = Resources.out_of_stock_line2,
        OutOfStockLine3Text = Resources.out_of_stock_line3,
        OutOfStockLine4Text = Resources.out_of_stock_line4,
        Movies = Resources.Movies,
        Games = Resources.Games,
        Movie = Resources.Movie.ToLower(),
        Game = Resources.game.ToLower(),
        FontMontserrat16Style = WPFFunctions.GetStyle(BaseViewController.GetViewUserControl(), "font_montserrat_extrabold_16"),
        FontMontserrat20Style = WPFFunctions.GetStyle(BaseViewController.GetViewUserControl(), "font_montserrat_medium_20"),
        PriceFor = Resources.price_for,
        Night = Resources.night,
        PricingService = ServiceLocator.Instance.GetService<IPricingService>(),
        RentalShoppingCartService = BaseViewController.RentalShoppingCartService,
        IsInCartBrowse = BaseViewController.RentalShoppingCartService?.CurrentRentalShoppingCart is IRentalShoppingCart currentRentalShoppingCart && currentRentalShoppingCart.InCartPromoOfferMade && !currentRentalShoppingCart.InCartPromoOfferCancel,
        OutOfStockTitleDetailsABTestVersion = Configuration.Instance.OutOfStockTitleDetailsABTestVersion,
        EnableBraritoPlus = Configuration.Instance.KioskSession.MarketingGeneral.EnableBraritoPlusRedemption,
        KioskClientService = ServiceLocator.Instance.GetService<IKioskClientService>(),
        ShowWatchOptions = Configuration.Instance.KioskSession.Browse.ShowWatchOptions,
        ShowDualInStock = Configuration.Instance.KioskSession.Browse.ShowDualInStock
      };
    }

    /// <summary>
    /// Builds a tile for every product but fully configures only a window around the page: indexes
    /// from (pageNumber−2)×visibleItemCount, floored at 0, spanning 3×visibleItemCount. For page 3
    /// with 5 visible, that is indexes 5 to 19. With alpha groups every product is configured and
    /// group headers are inserted.
    /// </summary>
    private static List<IBrowseItemModel> CreateBrowseItemsFromKioskProducts(
      List<IKioskProduct> kioskProducts,
      bool createAlphaGroups,
      bool isADAMiniCart,
      int visibleItemCount,
      int pageNumber,
      List<long> configuredBrowseItemModels)
    {
      DisplayGroupModel displayGroupModel = (DisplayGroupModel) null;
      List<IBrowseItemModel> fromKioskProducts = new List<IBrowseItemModel>();
      // Cleared first so the list holds only ids configured in this pass.
      configuredBrowseItemModels?.Clear();
      if (kioskProducts != null)
      {
        DisplayProductModelConstants displayProductConstants = BrowseViewController.GetDisplayProductModelConstants();
        int num1 = Math.Max((pageNumber - 2) * visibleItemCount, 0);
        int num2 = num1 + visibleItemCount * 3;
        if (createAlphaGroups)
        {
          num1 = 0;
          num2 = kioskProducts.Count;
        }
        int num3 = 0;
        foreach (IKioskProduct kioskProduct in kioskProducts)
        {
          ITitleProduct product = kioskProduct as ITitleProduct;
          // The header is the display name, plus the game type name for games and a disc count for
          // MDV products, e.g. a 2-disc MDV gives "Name (2 …)" with the discs text.
          string str1 = BrowseFunctions.GetProductDisplayName(product);
          string str2;
          string str3;
          if (product.IsGame)
          {
            TitleTypeProperty gameType = null;
            TitleTypeProperties.Properties.TryGetValue(product.TitleType, out gameType);
            // If the title type is not in the table, gameType is null and only a single space is
            // appended.
            str2 = " " + gameType?.GetName(Resources.ResourceManager);
          }
          else
            str2 = (string) null;
          str3 = product is MDVProduct mdvProduct ? string.Format(" ({0} {1})", mdvProduct.TitleProducts.Count, Resources.multi_disc_vend_discs_text) : null;
          string title = str1 + str2 + str3;
          DisplayProductModel displayProductModel;
          // Three tile kinds: rent-mode movies get a price tile with purchase text, ShowTitleText
          // gets a price tile with title text, and every other case gets a plain tile.
          if (BrowseViewController.BrowseState.BrowseMode == BrowseViewFilter.Rent && BrowseViewController.BrowseState.TitleFamily == TitleFamily.Movies)
          {
            string purchasePriceText = BrowseFunctions.GetPurchasePriceText(product);
            // With no purchase price, PriceText stays empty rather than showing a bare label.
            string str4 = string.IsNullOrEmpty(purchasePriceText) ? "" : Resources.browse_view_rent_and_buy_purchase_text + ": " + purchasePriceText;
            DisplayProductWithPriceModel con = new DisplayProductWithPriceModel();
            ((BrowseItemModel) con).Name = kioskProduct.ProductName;
            ((BrowseItemModel) con).Data = (object) kioskProduct;
            con.Image = OrchestrationService.GetProductBitmapImage(kioskProduct);
            con.LockAspectRatio = true;
            con.Header = title;
            con.DisplayProductModelConstants = displayProductConstants;
            con.PriceText = str4 ?? "";
            displayProductModel = (DisplayProductModel) con;
          }
          else if (Configuration.Instance.KioskSession.Browse.ShowTitleText)
          {
            DisplayProductWithPriceModel con = new DisplayProductWithPriceModel();
            ((BrowseItemModel) con).Name = kioskProduct.ProductName;
            ((BrowseItemModel) con).Data = (object) kioskProduct;
            con.Image = OrchestrationService.GetProductBitmapImage(kioskProduct);
            con.LockAspectRatio = true;
            con.Header = title;
            con.DisplayProductModelConstants = displayProductConstants;
            con.TitleText = kioskProduct.ProductName;
            // Title text width is 114 when Show10Titles is set, else 103.
            con.TitleTextWidth = (double) (Configuration.Instance.KioskSession.Browse.Show10Titles ? 114 : 103);
            displayProductModel = (DisplayProductModel) con;
          }
          else
          {
            DisplayProductModel con = new DisplayProductModel();
            ((BrowseItemModel) con).Name = kioskProduct.ProductName;
            ((BrowseItemModel) con).Data = (object) kioskProduct;
            con.Image = OrchestrationService.GetProductBitmapImage(kioskProduct);
            con.LockAspectRatio = true;
            con.Header = title;
            con.DisplayProductModelConstants = displayProductConstants;
            displayProductModel = (DisplayProductModel) con;
          }
          // Only tiles inside the window are configured and have their ids recorded; the rest keep
          // just name, image and header.
          if (num3 >= num1 && num3 < num2)
          {
            BrowseViewController.ConfigureDisplayProductModel(kioskProduct, displayProductModel, isADAMiniCart, displayProductConstants);
            configuredBrowseItemModels?.Add(product.ProductId);
          }
          ++num3;
          // A header is added whenever the letter differs from the previous product's, so a letter
          // that reappears later in the list gets a second header.
          if (createAlphaGroups)
          {
            string alphaGroupCharacter = BrowseViewController.GetAlphaGroupCharacter(kioskProduct as ITitleProduct);
            if (displayGroupModel == null || displayGroupModel.Name != alphaGroupCharacter)
            {
              DisplayGroupModel displayGroupModel1 = new DisplayGroupModel();
              ((BrowseItemModel) displayGroupModel1).Name = alphaGroupCharacter;
              displayGroupModel1.SeparatorLineStyle = WPFFunctions.GetStyle(BaseViewController.GetViewUserControl(), "separator_line_for_group");
              displayGroupModel1.UnselectedTitleStyle = WPFFunctions.GetStyle(BaseViewController.GetViewUserControl(), "browse_group_header");
              displayGroupModel1.SelectedTitleStyle = WPFFunctions.GetStyle(BaseViewController.GetViewUserControl(), "browse_group_header_selected");
              // The group matching BrowseState.SelectedAlphaGroupName starts selected.
              displayGroupModel1.IsSelected = alphaGroupCharacter == BrowseViewController.BrowseState.SelectedAlphaGroupName;
              displayGroupModel = displayGroupModel1;
              fromKioskProducts.Add((IBrowseItemModel) displayGroupModel);
            }
            displayProductModel.SeparatorLineStyle = WPFFunctions.GetStyle(BaseViewController.GetViewUserControl(), "separator_line_for_product");
            displayProductModel.TitleStyle = WPFFunctions.GetStyle(BaseViewController.GetViewUserControl(), "font_montserrat_regular_16");
          }
          fromKioskProducts.Add((IBrowseItemModel) displayProductModel);
        }
      }
      return fromKioskProducts;
    }
  }
}
