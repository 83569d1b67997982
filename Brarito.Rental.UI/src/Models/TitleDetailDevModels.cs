/*
 * Supports a developer view of one title. Products maps each format to its detail record, and
 * CurrentProduct is the record on display. The format buttons and the close and rollup buttons
 * raise argument-less events, so a subscriber that needs the product must take it from this model.
 * Adding at a custom price goes through a single settable delegate that is given a product id and
 * a price. TitleProductDetailDevModel is a flat bag of values taken from the kiosk's product data,
 * with no logic of its own.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using Brarito.Rental.Model.Cache;
using Brarito.Rental.Model.KioskProduct;

namespace Brarito.Rental.UI.Models
{
    /// <summary>
    /// The developer's title details view: a title's products by format, the one shown, and its buttons.
    /// </summary>
    public class TitleDetailDevModel
    {
        /// <summary>
        /// Get-only and created here, so the dictionary is never null and cannot be replaced. It
        /// holds at most one record per TitleType. Add with a format already present throws, while
        /// the indexer overwrites the earlier record.
        /// </summary>
        public Dictionary<TitleType, TitleProductDetailDevModel> Products { get; } = new Dictionary<TitleType, TitleProductDetailDevModel>();
        /// <summary>
        /// A separate reference. Nothing here keeps it equal to one of the Products values.
        /// </summary>
        public TitleProductDetailDevModel CurrentProduct { get; set; }
        public event Action OnCloseButtonClicked;
        public event Action OnBlurayButtonClicked;
        public event Action OnDvdButtonClicked;
        public event Action OnTitleRollupButtonClicked;
        public event Action OnDigitalButtonClicked;
        public event Action On4KUhdButtonClicked;

        /// <summary>
        /// Adds the product to the cart at the price entered.
        /// </summary>
        public Action<long, decimal> OnAddProductWithCustomPriceButtonClicked { get; set; }

        /// <summary>
        /// These pass no argument. A subscriber that needs the chosen product has to read it from
        /// CurrentProduct or Products.
        /// </summary>
        public void CloseButtonClicked() => OnCloseButtonClicked?.Invoke();
        public void BlurayButtonClicked() => OnBlurayButtonClicked?.Invoke();
        public void DvdButtonClicked() => OnDvdButtonClicked?.Invoke();
        public void TitleRollupButtonClicked() => OnTitleRollupButtonClicked?.Invoke();
        public void DigitalButtonClicked() => OnDigitalButtonClicked?.Invoke();
        public void FourKUhdButtonClicked() => On4KUhdButtonClicked?.Invoke();
    }

    /// <summary>
    /// Everything the kiosk knows of one product: dates, flags, stock, prices, genres and barcodes.
    /// </summary>
    public class TitleProductDetailDevModel
    {
        public long ProductId { get; set; }
        public string DevTitle { get; set; }
        public ImageSource ImgFile { get; set; }
        public bool HasRollup { get; set; }
        public long TitleRollupProductGroupId { get; set; }
        public bool IsDvd { get; set; }
        public bool IsBluRay { get; set; }
        public bool IsDigitalTitle { get; set; }
        public bool Is4KUhdTitle { get; set; }
        /// <summary>
        /// ComingSoonDays and IsComingSoon are set separately; neither is worked out from the
        /// other.
        /// </summary>
        public int ComingSoonDays { get; set; }
        public bool IsComingSoon { get; set; }
        /// <summary>
        /// The dates are kept as strings exactly as they were set, with no parsing, so sorting them
        /// as strings follows text order rather than date order.
        /// </summary>
        public string NationalStreetDate { get; set; }
        public string MerchandiseDate { get; set; }
        public string SortDate { get; set; }
        public string ReleaseDate { get; set; }
        public decimal BoxOfficeGross { get; set; }
        public bool ClosedCaptioned { get; set; }
        public bool SellThru { get; set; }
        public bool SellThruNew { get; set; }
        public int ProductTypeId { get; set; }
        public string ProductFamilyName { get; set; }
        public string ProductTypeName { get; set; }
        public string Type { get; set; }
        public string DiscountRestriction { get; set; }
        public bool InStock { get; set; }
        public bool CanBeSold { get; set; }
        public bool IsAvailable { get; set; }
        public bool ShowOutOfStock { get; set; }
        public string PriceSetId { get; set; }
        /// <summary>
        /// Prices are decimal, so amounts such as 1.99 are kept exactly without binary rounding.
        /// NonReturnDays is a separate count that goes with NonReturn.
        /// </summary>
        public decimal InitialNight { get; set; }
        public decimal ExtraNight { get; set; }
        public decimal ExpirationPrice { get; set; }
        public decimal PromoValue { get; set; }
        public decimal Purchase { get; set; }
        public decimal NonReturn { get; set; }
        public int NonReturnDays { get; set; }
        public List<long> GenreIds { get; set; }
        /// <summary>
        /// GenreList starts as an empty list, but GenreIds and BarCodes stay null until they are
        /// assigned.
        /// </summary>
        public List<string> GenreList { get; set; } = new List<string>();
        public ObservableCollection<BarcodeProduct> BarCodes { get; set; }
        /// <summary>
        /// Two separate visibilities, both defaulting to Visible. The model does not tie them
        /// together.
        /// </summary>
        public Visibility DisplayAddProductWithCustomPriceButtonVisibility { get; set; }
        public Visibility AddProductWithCustomPriceButtonVisibility { get; set; }
    }
}
