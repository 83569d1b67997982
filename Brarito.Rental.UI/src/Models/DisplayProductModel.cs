/*
 * Describes how one product is shown in each place the kiosk displays it. The enum names those
 * places. DisplayProductModel carries the current mode plus the texts, images, styles, sizes and
 * visibilities a tile can use. DisplayProductModelConstants bundles the labels, styles, services
 * and switches shared by all tiles of a view, so every tile can reference one set. A suggestion
 * subclass adds a selection event, and an interface names the format button texts. All members are
 * plain properties, so changes made after binding are not announced.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Brarito.Rental.Model.Ads;
using Brarito.Rental.Model.Browse;
using Brarito.Rental.Model.KioskClientService;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Pricing;
using Brarito.Rental.Model.Profile;
using Brarito.Rental.Model.ShoppingCart;

namespace Brarito.Rental.UI.Models
{
    /// <summary>
    /// Where a product tile is shown; the view lays the tile out for it.
    /// </summary>
    public enum DisplayProductMode
    {
        /// <summary>
        /// Browse is the first member and so has the value zero. A new DisplayProductModel has this
        /// mode until a ConfigureFor method is called.
        /// </summary>
        Browse,
        AToZBrowse,
        Carousel,
        MiniCart,
        ADAMiniCart,
        UpdateADACart,
        RecommendedTitlesPopup,
        TitleDetail,
        Checkout,
        RecommendationOnPickupCart,
        Upsell
    }

    /// <summary>
    /// A product as shown on a browse tile, in the carousel, the mini cart or the title details:
    /// its art, texts, prices, flags and the visibility of each part.
    /// </summary>
    public class DisplayProductModel : BrowseItemModel
    {
        /// <summary>
        /// The private setter means the mode changes only through the ConfigureFor methods below,
        /// and the last one called wins.
        /// </summary>
        public DisplayProductMode DisplayMode { get; private set; }

        /// <summary>
        /// Each of these only sets DisplayMode. No other property is filled or cleared, so the
        /// texts and visibilities for the new mode are set separately.
        /// </summary>
        public void ConfigureForBrowse() => DisplayMode = DisplayProductMode.Browse;
        public void ConfigureForAToZBrowse() => DisplayMode = DisplayProductMode.AToZBrowse;
        public void ConfigureForCarousel() => DisplayMode = DisplayProductMode.Carousel;
        public void ConfigureForMiniCart() => DisplayMode = DisplayProductMode.MiniCart;
        public void ConfigureForADAMiniCart() => DisplayMode = DisplayProductMode.ADAMiniCart;
        public void ConfigureForUpdateADACart() => DisplayMode = DisplayProductMode.UpdateADACart;
        public void ConfigureForRecommendedTitlesPopup() => DisplayMode = DisplayProductMode.RecommendedTitlesPopup;
        public void ConfigureForTitleDetail() => DisplayMode = DisplayProductMode.TitleDetail;
        public void ConfigureForCheckout() => DisplayMode = DisplayProductMode.Checkout;
        public void ConfigureForRecommendationOnPickupCart() => DisplayMode = DisplayProductMode.RecommendationOnPickupCart;
        public void ConfigureForUpsell() => DisplayMode = DisplayProductMode.Upsell;

        /// <summary>
        /// A shared instance: any change to its properties is seen by every tile that holds the
        /// same instance.
        /// </summary>
        public DisplayProductModelConstants DisplayProductModelConstants { get; set; }
        public string Header { get; set; }
        public BitmapImage Image { get; set; }
        /// <summary>
        /// Starts fully opaque at 1.0; WPF opacity runs from 0 to 1.
        /// </summary>
        public double ImageOpacity { get; set; } = 1.0;
        public bool LockAspectRatio { get; set; }
        public Style TitleStyle { get; set; }
        /// <summary>
        /// Plain flags that nothing in this class sets.
        /// </summary>
        public bool TitleDetailPropertiesInitialized { get; set; }
        public bool IsTitleDetailsFlag { get; set; }

        /// <summary>
        /// The ad image and height also exist on DisplayProductModelConstants. The tile keeps its
        /// own references, so assigning a new image or height to the constants later does not
        /// change a tile that was already filled.
        /// </summary>
        public BitmapImage AdImage { get; set; }
        public Visibility AdImageVisibility { get; set; }
        public double AdHeight { get; set; }
        public IAdImpression AdImpression { get; set; }
        public double MainHeight { get; set; }
        public double BoxArtGridWidth { get; set; }
        public double DetailsGridWidth { get; set; }
        public double DescriptionMaxHeight { get; set; }

        public Banner Banner { get; set; }
        public Style SeparatorLineStyle { get; set; }
        public string BannerText { get; set; }
        public Brush BannerBackgroundBrush { get; set; }
        public Visibility BannerVisibility { get; set; }
        public string FlagText { get; set; }
        public Style FlagStyle { get; set; }
        public Thickness FlagMargin { get; set; }
        public Visibility FlagVisibility { get; set; }
        public string DealText { get; set; }
        public Visibility DealTextVisibility { get; set; }

        public Visibility ShowBuy { get; set; }
        public string AddButtonLabelText { get; set; }
        public Style AddButtonStyle { get; set; }
        public Visibility AddButtonBarVisibility { get; set; }
        public Visibility AddButtonPlusSignVisibility { get; set; }
        public Visibility AddButtonTextVisibility { get; set; }
        public Visibility ADAMiniCartAddButtonVisibility { get; set; }
        /// <summary>
        /// Several add and cancel buttons serve different layouts, each with its own visibility,
        /// and nothing here keeps them mutually exclusive.
        /// </summary>
        public Visibility CornerAddButtonVisibility { get; set; }
        public Visibility CornerContainerVisibility { get; set; }
        public Visibility CornerIncludeButtonVisibility { get; set; }
        public Visibility RightAddButtonVisibility { get; set; }
        public Visibility CancelButtonVisibility { get; set; }
        public Visibility MiniCartCancelButtonVisibility { get; set; }
        /// <summary>
        /// Starts as an empty ObservableCollection, so it is not null by default and the view is
        /// told of each format button added or removed. Replacing the whole collection is not
        /// announced.
        /// </summary>
        public ObservableCollection<FormatButtonData> ButtonData { get; set; } = new ObservableCollection<FormatButtonData>();

        public string BuyText { get; set; }
        public string BuyPriceText { get; set; }
        public Style BuyButtonBuyTextStyle { get; set; }
        public Style BuyButtonBuyPriceTextStyle { get; set; }
        public string ComingSoonLabelText { get; set; }
        public string ComingSoonButtonText { get; set; }
        public Visibility ComingSoonVisibility { get; set; }
        public Visibility ComingSoonButtonVisibility { get; set; }
        /// <summary>
        /// Four fixed lines of out-of-stock text, matching the four lines on
        /// DisplayProductModelConstants.
        /// </summary>
        public string OutOfStockLine1Text { get; set; }
        public string OutOfStockLine2Text { get; set; }
        public string OutOfStockLine3Text { get; set; }
        public string OutOfStockLine4Text { get; set; }
        public Visibility OutOfStockVisibility { get; set; }
        public Visibility OutOfStockTextAZVisibility { get; set; }
        public Visibility NotEmptyCaseVisibility { get; set; }
        public Visibility WatchOptionsVisibility { get; set; }
        public Visibility WatchOptionsAZVisibility { get; set; }
        /// <summary>
        /// Dual-in-stock has four texts and three visibilities, covering the browse tile, the A-Z
        /// tile and the title details.
        /// </summary>
        public string DualInStockTextKioskText { get; set; }
        public string DualInStockTextAZKioskText { get; set; }
        public string DualInStockTextTitleDetailsInStockKioskText { get; set; }
        public string DualInStockTextTitleDetailsOutOfStockKioskText { get; set; }
        public Visibility DualInStockVisibility { get; set; }
        public Visibility DualInStockAZVisibility { get; set; }
        public Visibility DualInStockTitleDetailsVisibility { get; set; }
        public string BraritoPlusInfoText { get; set; }
        public Visibility BraritoPlusInfoVisibility { get; set; }
        public Visibility BraritoPlusInfoADAVisibility { get; set; }
        public double BraritoPlusInfoADAGridHeight { get; set; }

        public string Description { get; set; }
        public string Format { get; set; }
        public string Rating { get; set; }
        public string RatingLabel { get; set; }
        public string RatingDescription { get; set; }
        public Visibility RatingVisibility { get; set; }
        public Thickness RatingBorderThickness { get; set; }
        public string ReleaseYear { get; set; }
        public Visibility ReleaseYearVisibility { get; set; }
        public Thickness ReleaseYearBorderThickness { get; set; }
        public string RunningTime { get; set; }
        public Visibility RunningTimeVisibility { get; set; }
        public Thickness RunningTimeBorderThickness { get; set; }
        public Visibility CCSupported { get; set; }
        public string Starring { get; set; }
        public string StarringLabel { get; set; }
        public Visibility StarringVisibility { get; set; }
        public string DirectedBy { get; set; }
        public string Genres { get; set; }
        public string GenresLabel { get; set; }
        public string SeeFullDetailsText { get; set; }
        public string MoreLikeThisText { get; set; }
        public Visibility MoreLikeThisVisibility { get; set; }
        /// <summary>
        /// Up to four suggestions are held in fixed slots rather than a list; a slot never assigned
        /// stays null.
        /// </summary>
        public DisplayProductMoreLikeThisModel DisplayProductMoreLikeThis1 { get; set; }
        public DisplayProductMoreLikeThisModel DisplayProductMoreLikeThis2 { get; set; }
        public DisplayProductMoreLikeThisModel DisplayProductMoreLikeThis3 { get; set; }
        public DisplayProductMoreLikeThisModel DisplayProductMoreLikeThis4 { get; set; }

        /// <summary>
        /// Prices and return times are ready-made strings, so currency and time formatting happen
        /// where they are filled.
        /// </summary>
        public string OneNightPrice { get; set; }
        public string OneNightPriceLabel { get; set; }
        public string OneNightReturnTime { get; set; }
        public string OneNightReturnTimeLabel { get; set; }
        public string OneNightReturnTimeWithText { get; set; }
        public string MultiNightPrice { get; set; }
        public string MultiNightPriceLabel { get; set; }
        /// <summary>
        /// Only the multi-night price and return time have visibilities; the one-night values have
        /// none.
        /// </summary>
        public Visibility MultiNightPriceVisibility { get; set; }
        public string MultiNightReturnTime { get; set; }
        public string MultiNightReturnTimeLabel { get; set; }
        public Visibility MultiNightReturnTimeVisibility { get; set; }
        public string ServiceFeeText { get; set; }
        public Visibility ServiceFeeTextVisibility { get; set; }
        public string MDVDiscVendText { get; set; }
        public string MDVNumberOfDiscsText { get; set; }
        public Visibility MDVFieldVisibility { get; set; }
    }

    /// <summary>
    /// A "more like this" suggestion under the title details; a touch goes to the subscribers.
    /// </summary>
    public class DisplayProductMoreLikeThisModel : DisplayProductModel
    {
        /// <summary>
        /// Raised with this suggestion itself, typed as IBrowseItemModel, so the handler receives
        /// it as a browse item.
        /// </summary>
        public event Action<IBrowseItemModel> OnMoreLikeThisSelected;

        public void ProcessOnMoreLikeThisSelected()
        {
            OnMoreLikeThisSelected?.Invoke(this);
        }
    }

    /// <summary>
    /// The texts of the rental, purchase and format buttons of a title rollup.
    /// </summary>
    public interface ITitleRollupFormatButtonTextValues
    {
        string Unavailable { get; }
        string InCartFormat { get; }
        string OutOfStockFormat { get; }
        string Rent { get; }
        string Buy { get; }
        string CurrencySymbol { get; }
        string OutOfStockText { get; }
        string InCartText { get; }
    }

    /// <summary>
    /// The texts, styles and services shared by all product tiles of one view.
    /// </summary>
    public class DisplayProductModelConstants
    {
        public string StarringLabel { get; set; }
        public string GenresLabel { get; set; }
        public string OneNightPriceLabel { get; set; }
        public string OneNightReturnTimeLabel { get; set; }
        public string MultiNightPriceLabel { get; set; }
        public string MultiNightReturnTimeLabel { get; set; }
        public BitmapImage AdImage { get; set; }
        public double AdHeight { get; set; }
        public double MainHeight { get; set; }
        public string BuyText { get; set; }
        /// <summary>
        /// The title detail format buttons take their texts from this one implementation, which is
        /// shared by all tiles holding these constants.
        /// </summary>
        public ITitleRollupFormatButtonTextValues TitleDetailFormatButtonTextValues { get; set; }
        public string Add { get; set; }
        public string ComingSoonLabel { get; set; }
        public string OutOfStockLine1Text { get; set; }
        public string OutOfStockLine2Text { get; set; }
        public string OutOfStockLine3Text { get; set; }
        public string OutOfStockLine4Text { get; set; }
        public string Movies { get; set; }
        public string Games { get; set; }
        public string Movie { get; set; }
        public string Game { get; set; }
        /// <summary>
        /// Two shared font styles; this class does not choose between them.
        /// </summary>
        public Style FontMontserrat16Style { get; set; }
        public Style FontMontserrat20Style { get; set; }
        public string PriceFor { get; set; }
        public string Night { get; set; }
        /// <summary>
        /// Services are reached through the constants, so a tile can get pricing, cart and kiosk
        /// data without holding those services itself.
        /// </summary>
        public IPricingService PricingService { get; set; }
        public IRentalShoppingCartService RentalShoppingCartService { get; set; }
        public IKioskClientService KioskClientService { get; set; }
        public bool IsInCartBrowse { get; set; }
        public string OutOfStockTitleDetailsABTestVersion { get; set; }
        /// <summary>
        /// These switches are shared: one assignment affects every tile holding these constants.
        /// </summary>
        public bool EnableBraritoPlus { get; set; }
        public bool ShowWatchOptions { get; set; }
        public bool ShowDualInStock { get; set; }
    }
}
