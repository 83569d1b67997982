/*
 * Works out how each format button of a title rollup looks and behaves: its text, second line,
 * visibility, enabled state and style. ConfigureTitleRollupOverlay takes the first DVD, Blu-ray
 * and 4K product of a TitleRollupProduct and passes each through
 * GetTitleRollupOverlayButtonProperties. That method calls GetRollupFormatButtonProperties and
 * copies the result onto the overlay model. GetRollupFormatButtonProperties reads the current
 * shopping cart and the one-day pricing record through ServiceLocator. All wording comes from an
 * ITitleRollupFormatButtonTextValues implementation. The static methods share no state; the only
 * cached state is the lazily read strings in TitleDetailFormatRentalButtonTextValues.
 */
using Brarito.Core;
using Brarito.Rental.Model.Browse;
using Brarito.Rental.Model.ClassOfTrade;
using Brarito.Rental.Model.HAL;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Pricing;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.Model.Title;
using Brarito.Rental.Services.KioskProduct;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Brarito.Rental.Services.Controllers
{
    public  class TitleRollupUtilities
    {
        /// <summary>
        /// When passed as braritoPlusBenefitId, this id drops the rent wording from the first line
        /// of a rentable button. It also keeps an in-cart button enabled unless its cart item is a
        /// free one-night rental.
        /// </summary>
        private const int Plus40SignInBenefitId = 2;

        /// <summary>
        /// Does nothing when browseItemModel is null or its Data is not a TitleRollupProduct, so
        /// the overlay model keeps whatever values it already had.
        /// </summary>
        public static void ConfigureTitleRollupOverlay(IBrowseItemModel browseItemModel, TitleRollupOverlayModel titleRollupOverlayModel, bool showDigitalCodeInfo, bool isPurchase)
        {
            var titleRollupProduct = browseItemModel?.Data as TitleRollupProduct;
            if (titleRollupProduct != null)
            {
                titleRollupOverlayModel.BrowseItemModel = browseItemModel;

                // Only the first product of each TitleType is used. When a format is missing,
                // FirstOrDefault gives null, which becomes a collapsed, disabled button with no
                // text.
                var properties = GetTitleRollupOverlayButtonProperties(titleRollupProduct.KioskProducts.FirstOrDefault(x => x.TitleType == TitleType.DVD), isPurchase);
                titleRollupOverlayModel.DVDButtonText = properties.ButtonText;
                titleRollupOverlayModel.DVDButtonLine2Text = properties.ButtonTextLine2;
                titleRollupOverlayModel.DVDButtonVisibility = properties.Visibility;
                titleRollupOverlayModel.DVDButtonEnabled = properties.Enabled;

                properties = GetTitleRollupOverlayButtonProperties(titleRollupProduct.KioskProducts.FirstOrDefault(x => x.TitleType == TitleType.BLURAY), isPurchase);
                titleRollupOverlayModel.BlurayButtonText = properties.ButtonText;
                titleRollupOverlayModel.BlurayButtonLine2Text = properties.ButtonTextLine2;
                titleRollupOverlayModel.BlurayButtonVisibility = properties.Visibility;
                titleRollupOverlayModel.BlurayButtonEnabled = properties.Enabled;

                properties = GetTitleRollupOverlayButtonProperties(titleRollupProduct.KioskProducts.FirstOrDefault(x => x.TitleType == TitleType.BLURAY4K), isPurchase);
                titleRollupOverlayModel._4kUhdButtonText = properties.ButtonText;
                titleRollupOverlayModel._4kUhdButtonLine2Text = properties.ButtonTextLine2;
                titleRollupOverlayModel._4kUhdButtonVisibility = properties.Visibility;
                titleRollupOverlayModel._4kUhdButtonEnabled = properties.Enabled;
                // A collapsed 4K button would still leave its star-sized grid rows taking their
                // share of height, so both rows are set to zero to close the gap.
                if (titleRollupOverlayModel._4kUhdButtonVisibility != Visibility.Visible)
                {
                    titleRollupOverlayModel.Grid4kUhdButtonGridRowHeight = new GridLength(0);
                    titleRollupOverlayModel.Grid4kUhdButtonMarginGridRowHeight = new GridLength(0);
                }
                else    // Make sure the settings are back to their defaults after recycling
                {
                    // 20* and 18* are star weights, so these rows share the leftover height with
                    // the other star rows in that proportion.
                    titleRollupOverlayModel.Grid4kUhdButtonGridRowHeight = new GridLength(20, GridUnitType.Star);
                    titleRollupOverlayModel.Grid4kUhdButtonMarginGridRowHeight = new GridLength(18, GridUnitType.Star);
                }

                // The overlay is only shown after all three formats are set, and only on the
                // rollup-product path.
                titleRollupOverlayModel.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// True only when productToCheck belongs to the rollup and has the lowest TitleType among
        /// its rentable, in-stock formats. Returns false if no format is rentable and in stock,
        /// since the minimum is then null.
        /// </summary>
        public static bool IsAdaDefaultTitle(ITitleProduct productToCheck, TitleRollupProduct rollupProduct)
        {
            // The cast to TitleType? lets Min return null on an empty sequence instead of
            // throwing. Min compares the enum's underlying values and is recomputed for each
            // element that Any visits.
            return rollupProduct.KioskProducts.Any(y => y == productToCheck
                && y.TitleType == rollupProduct.KioskProducts.Where(t => t.IsRentableAndInStock).Select(t => (TitleType?)t.TitleType).Min());
        }

        /// <summary>
        /// Uses TitleRollupOverlayButtonTextValues, which reads every text straight from resources.
        /// </summary>
        public static TitleRollupOverlayButtonProperties GetTitleRollupOverlayButtonProperties(ITitleProduct titleProduct, bool isPurchase)
        {
            return GetTitleRollupOverlayButtonProperties(titleProduct, isPurchase, new TitleRollupOverlayButtonTextValues());
        }

        public static TitleRollupOverlayButtonProperties GetTitleRollupOverlayButtonProperties(ITitleProduct titleProduct, bool isPurchase, ITitleRollupFormatButtonTextValues buttonTextValues)
        {
            // Starts collapsed, so a null product or null text values gives a hidden, disabled
            // button with null text.
            var titleProps = new TitleRollupOverlayButtonProperties { Visibility = Visibility.Collapsed };

            if (titleProduct != null && buttonTextValues != null)
            {
                titleProps.ButtonText = buttonTextValues.Unavailable;

                // Always passes showOutOfStock as true, with no discount, pricing shown and no
                // benefit id. Out-of-stock formats therefore show their status rather than a rent
                // or buy price.
                TitleRollupFormatButtonProperties props = GetRollupFormatButtonProperties(titleProduct, isPurchase, buttonTextValues, true);
                titleProps.ButtonText = props.ButtonText;
                titleProps.ButtonTextLine2 = props.ButtonTextLine2;
                titleProps.Enabled = props.IsEnabled;
                titleProps.Visibility = props.Visibility;
            }
            return titleProps;
        }

        // Used to display status for each rollup title on rollup format buttons
        public static TitleRollupFormatButtonProperties GetRollupFormatButtonProperties(ITitleProduct titleProduct
            , bool isPurchase, ITitleRollupFormatButtonTextValues buttonTextValues, bool showOutOfStock = true, Func<decimal, decimal> discountedPriceCalc = null
            , bool showPricing = true, int? braritoPlusBenefitId = null)
        {
            // titleProduct and buttonTextValues are dereferenced directly, so neither may be null.
            // The branches below are tried in order and the first match wins: an unsellable
            // purchase is hidden, an item already in the cart shows the in-cart status, an
            // out-of-stock item shows the out-of-stock status, a purchase shows the buy price, and
            // an available item shows the rent price. If none matches, the button keeps the
            // Unavailable text and stays disabled. Its Visibility keeps the enum's default value,
            // Visible.
            TitleRollupFormatButtonProperties titleRollupFormatButtonProperties = new TitleRollupFormatButtonProperties();
            titleRollupFormatButtonProperties.IsEnabled = false;
            titleRollupFormatButtonProperties.TitleType = titleProduct.TitleType;
            titleRollupFormatButtonProperties.ButtonText = buttonTextValues.Unavailable;
            titleRollupFormatButtonProperties.StyleName = "button_light_large_primary_style";
            var typeText = GetTitleTypeText(titleProduct.TitleType);
            var titlePrice = titleProduct.PurchasePrice;

            // Look up RSC item for give title product item
            var cartSvc = ServiceLocator.Instance.GetService<IRentalShoppingCartService>();
            // Every step is null-conditional, so a missing service or cart leaves rscItem null.
            // The in-cart test below then fails, because null == true is false.
            var rscItem = cartSvc?.CurrentRentalShoppingCart
                ?.GetTitleItemsByCriteria(new ShoppingCart.RentalShoppingCartFilterCriteria { IncludeProducts = new List<long> { titleProduct.ProductId } }).FirstOrDefault();

            // In purchase mode, a format with no positive price or that is not sellable is hidden,
            // even if it is already in the cart.
            if (isPurchase && (titlePrice <= 0 || !titleProduct.IsSellable))
            {
                titleRollupFormatButtonProperties.HideAndDisableButton();
            }
            else if (cartSvc?.CurrentRentalShoppingCart?.HasTitleItem(titleProduct.ProductId) == true)
            {
                // This title is in the cart, so display "in cart" status
                titleRollupFormatButtonProperties.ButtonText = typeText;
                // InCartText is preferred, and InCartFormat is used only when InCartText is null
                // or empty. The out-of-stock branch below uses the same fallback.
                titleRollupFormatButtonProperties.ButtonTextLine2 = !string.IsNullOrEmpty(buttonTextValues.InCartText) ? buttonTextValues.InCartText : buttonTextValues.InCartFormat;
                titleRollupFormatButtonProperties.Visibility = Visibility.Visible;
                // With a null rscItem the ?? gives false, so the button is enabled whenever the id
                // is 2. Example: id 2 and a cart item flagged as a free one-night rental gives
                // disabled. A null or other id always gives disabled.
                titleRollupFormatButtonProperties.IsEnabled = braritoPlusBenefitId == Plus40SignInBenefitId && !(rscItem?.IsBraritoPlusFreeOneNightRental ?? false);
            }
            else if (!titleProduct.InStock && showOutOfStock)
            {
                if (titleProduct.TitleType == TitleType.BLURAY4K && !titleProduct.HasBeenInStock) // If Movie has not been in stock, don't display button
                {
                    titleRollupFormatButtonProperties.HideAndDisableButton();
                }
                else
                {
                    // This title is currently out of stock, so display "out of stock" status
                    titleRollupFormatButtonProperties.ButtonText = typeText;
                    titleRollupFormatButtonProperties.ButtonTextLine2 = !string.IsNullOrEmpty(buttonTextValues.OutOfStockText) ? buttonTextValues.OutOfStockText : buttonTextValues.OutOfStockFormat;
                    titleRollupFormatButtonProperties.Visibility = Visibility.Visible;
                }
            }
            else if (isPurchase)
            {
                // Buy is used as a composite format string, and typeText fills its {0}.
                titleRollupFormatButtonProperties.ButtonText = string.Format(buttonTextValues.Buy, typeText);
                if (showPricing)
                {
                    if (discountedPriceCalc == null)
                    {
                        // N2 formats with two decimals and group separators in the current
                        // culture. For example, 1234.5 under en-US becomes "1,234.50", and
                        // CurrencySymbol is placed in front of it.
                        titleRollupFormatButtonProperties.ButtonTextLine2 = string.Format("{0}{1}", buttonTextValues.CurrencySymbol, string.Format("{0:N2}", titlePrice));
                    }
                    else
                    {
                        // If discountedPriceCalc delegate is not null, calculate discount and apply
                        var disCalc = discountedPriceCalc(titlePrice);
                        // A discounted price of zero or below shows the free-offer text instead of
                        // a number.
                        if (disCalc > 0)
                        {
                            titleRollupFormatButtonProperties.ButtonTextLine2 = string.Format("{0}{1}", buttonTextValues.CurrencySymbol, string.Format("{0:N2}", disCalc));
                        }
                        else
                        {
                            titleRollupFormatButtonProperties.ButtonTextLine2 = string.Format("{0}{1}", buttonTextValues.CurrencySymbol, string.Format("{0:N2}", Resources.offer_info_free));
                        }
                    }

                }
                titleRollupFormatButtonProperties.Visibility = Visibility.Visible;
                titleRollupFormatButtonProperties.IsEnabled = true;
                // Purchase buttons switch from the default light style to the purchase style.
                titleRollupFormatButtonProperties.StyleName = "button_large_purchase_style";

            }
            else if (titleProduct.IsAvailable)
            {
                if (titleProduct.InStock || !showOutOfStock)
                {
                    // Without benefit id 2, Rent is a format string and typeText fills its {0}.
                    // With it, the first line is just the format name.
                    titleRollupFormatButtonProperties.ButtonText = braritoPlusBenefitId == Plus40SignInBenefitId ? typeText : string.Format(buttonTextValues.Rent, typeText);
                    if (showPricing)
                    {
                        decimal titleCost;
                        IPricingRecord tPricingRecord = ServiceLocator.Instance.GetService<IPricingService>()?.GetOneDayProductPricingRecord(titleProduct.ProductId);
                        if (tPricingRecord != null)
                        {
                            titleCost = tPricingRecord.InitialNight; 
                            if (discountedPriceCalc == null)
                            {
                                // {0:C} uses the current culture's currency format, not
                                // CurrencySymbol. For example, 1.99 under en-US becomes "$1.99".
                                titleRollupFormatButtonProperties.ButtonTextLine2 = String.Format("{0:C}", titleCost);
                            }
                            else
                            {
                                var disCalc = discountedPriceCalc(titleCost);
                                titleRollupFormatButtonProperties.ButtonTextLine2 = disCalc > 0 ? String.Format("{0:C}", disCalc) : Resources.offer_info_free;
                            }
                        }
                   
                    }
                    titleRollupFormatButtonProperties.Visibility = Visibility.Visible;
                    titleRollupFormatButtonProperties.IsEnabled = true;

                }
            }

            // These checks run after the whole branch chain, so they override any earlier result,
            // including in-cart and buy. A digital code is shown only in purchase mode.
            if (titleProduct.TitleType == TitleType.WebCredit && !isPurchase)
            {
                titleRollupFormatButtonProperties.HideAndDisableButton();
            }

            // A title in the SWAP family is hidden in every mode.
            if (titleProduct.TitleFamily == TitleFamily.SWAP)
            {
                titleRollupFormatButtonProperties.HideAndDisableButton();
            }

            return titleRollupFormatButtonProperties;
        }

        /// <summary>
        /// Returns the upper-cased resource name for DVD, Blu-ray, 4K and digital code. Any other
        /// type gives an empty string, which leaves the first line empty or fills the Buy and Rent
        /// format strings with nothing.
        /// </summary>
        private static string GetTitleTypeText(TitleType type)
        {
            var typeText = string.Empty;
            switch (type)
            {
                case TitleType.DVD:
                    typeText = Resources.title_type_name_dvd.ToUpper();
                    break;
                case TitleType.BLURAY:
                    typeText = Resources.title_type_name_bluray.ToUpper();
                    break;
                case TitleType.BLURAY4K:
                    typeText = Resources.title_type_name_4kuhd.ToUpper();
                    break;
                case TitleType.WebCredit:
                    typeText = Resources.title_type_name_digital_code.ToUpper();
                    break;
                default:
                    break;
            }
            return typeText;
        }

        /// <summary>
        /// Each property reads its resource once and caches it in the matching field through the ??
        /// assignment. TitleRollupOverlayButtonTextValues, by contrast, reads on every access. The
        /// Text and Format pairs read the same resource, so the in-cart and out-of-stock fallbacks
        /// give the same wording either way.
        /// </summary>
        public class TitleDetailFormatRentalButtonTextValues : ITitleRollupFormatButtonTextValues
        {
            public string Unavailable
            {
                get
                {
                    return _titleRollupOverlayUnavailableText ?? (_titleRollupOverlayUnavailableText = Resources.title_rollup_format_selection_unavailable_text);
                }
            }

            public string InCartFormat
            {
                get { return _titleRollupOverlayCartText ?? (_titleRollupOverlayCartText = Resources.title_rollup_format_selection_cart_text); }
            }

            public string OutOfStockFormat
            {
                get { return _titleRollupOverlayOosText ?? (_titleRollupOverlayOosText = Resources.title_rollup_format_selection_oos_text); }
            }

            public string Rent
            {
                get { return _titleRollupOverlayAddText ?? (_titleRollupOverlayAddText = Resources.title_detail_format_rent_text); }
            }

            public string Buy
            {
                get { return _titleRollupOverlayBuyText ?? (_titleRollupOverlayBuyText = Resources.title_detail_format_buy_text); }
            }

            public string CurrencySymbol
            {
                get { return _currencySymbol ?? (_currencySymbol = Resources.currency_symbol); }
            }

            public string OutOfStockText
            {
                get { return _outOfStockText ?? (_outOfStockText = Resources.title_rollup_format_selection_oos_text); }
            }

            public string InCartText
            {
                get { return _inCartText ?? (_inCartText = Resources.title_rollup_format_selection_cart_text); }
            }

            /// <summary>
            /// These are backing caches that stay null until their property is first read. If a
            /// resource returns null, it is read again on the next access.
            /// </summary>
            private string _titleRollupOverlayUnavailableText;
            private string _titleRollupOverlayCartText;
            private string _titleRollupOverlayOosText;
            private string _titleRollupOverlayAddText;
            private string _titleRollupOverlayBuyText;
            private string _currencySymbol;
            private string _outOfStockText;
            private string _inCartText;
        }
    }

    /// <summary>
    /// The texts of a title rollup's format buttons in the rollup overlay and the format selection
    /// popup.
    /// </summary>
    public class TitleRollupOverlayButtonTextValues : ITitleRollupFormatButtonTextValues
    {
        public string Unavailable => Resources.title_rollup_format_selection_unavailable_text;
        public string InCartFormat => Resources.title_rollup_format_selection_cart_text;
        public string OutOfStockFormat => Resources.title_rollup_format_selection_oos_text;
        public string Rent => Resources.movie_button_rent_label;
        public string Buy => Resources.format_selection_buy_button_text;
        public string CurrencySymbol => Resources.currency_symbol;
        /// <summary>
        /// OutOfStockText and InCartText share their resources with the matching Format properties,
        /// so the fallback in GetRollupFormatButtonProperties never changes the text.
        /// </summary>
        public string OutOfStockText => Resources.title_rollup_format_selection_oos_text;
        public string InCartText => Resources.title_rollup_format_selection_cart_text;
    }

    /// <summary>
    /// The subset of TitleRollupFormatButtonProperties that ConfigureTitleRollupOverlay copies onto
    /// the overlay model; it has no TitleType or StyleName.
    /// </summary>
    public class TitleRollupOverlayButtonProperties
    {
        public string ButtonText { get; set; }
        public string ButtonTextLine2 { get; set; }
        public Visibility Visibility { get; set; }
        public bool Enabled { get; set; }
    }

    /// <summary>
    /// StyleName holds a style resource key: button_light_large_primary_style by default and
    /// button_large_purchase_style for buy buttons.
    /// </summary>
    public class TitleRollupFormatButtonProperties
    {
        public TitleType TitleType { get; set; }
        public string ButtonText { get; set; }
        public string ButtonTextLine2 { get; set; }
        public Visibility Visibility { get; set; }
        public bool IsEnabled { get; set; }
        public string StyleName { get; set; }

        /// <summary>
        /// Leaves the text and style as they are, so a hidden button can still carry status text.
        /// </summary>
        public void HideAndDisableButton()
        {
            Visibility = Visibility.Collapsed;
            IsEnabled = false;
        }
    }
}
