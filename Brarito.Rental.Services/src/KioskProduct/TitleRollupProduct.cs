/*
 * Groups several title products from one product group into a single catalog entry. The
 * constructor stores the shared title and MDV dictionaries and immediately builds the member list,
 * putting an MDV product in place of any title it contains. It then picks a primary product whose
 * title supplies the descriptive and sort properties. Availability, stock and sale flags are
 * combined across all members with Any or All, and prices use Min or Max. Sort order assignments
 * are pushed down to every member so the rollup and its parts stay in step.
 */
using Brarito.Core;
using Brarito.Rental.Model.Cache;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Pricing;
using Brarito.Rental.Model.Profile;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brarito.Rental.Services.KioskProduct
{
  public class TitleRollupProduct : Brarito.Rental.Services.KioskProduct.KioskProduct, ITitleRollupProduct, ITitleProduct, IKioskProduct
  {
    /// <summary>
    /// Every known title product, keyed by product id; group ids are looked up here.
    /// </summary>
    private Dictionary<long, ITitleProduct> _allTitleProducts;
    /// <summary>
    /// Searched by value, not by key, to find the MDV product whose TitleProducts contains a given
    /// title.
    /// </summary>
    private Dictionary<long, MDVProduct> _allMDVProducts;
    private IProfileDataInstance _profile;
    /// <summary>
    /// Members of the rollup in product-group order, each either a standalone title or an MDV
    /// product; an MDV appears once even if several of its titles are in the group.
    /// </summary>
    protected List<ITitleProduct> _kioskProducts = new List<ITitleProduct>();
    private IKioskProduct _primaryProduct;
    /// <summary>
    /// Source of the single-title properties below. It stays null when the group yields no member,
    /// and each such property then returns its own default.
    /// </summary>
    private ITitleProduct _primaryTitle;
    private int _sortOrderType = 0;
    private int _sortOrderPosition = 0;

    public TitleRollupProduct(
      ProductGroup productGroup,
      Dictionary<long, ITitleProduct> titleProducts,
      Dictionary<long, MDVProduct> mdvProducts,
      IProfileDataInstance profile,
      Store store)
      : base(store)
    {
      this.KioskProductType = KioskProductType.TitleRollup;
      this._productGroup = productGroup;
      this._allTitleProducts = titleProducts;
      this._allMDVProducts = mdvProducts;
      this._profile = profile;
      // Must run last, because it reads the product group and both dictionaries assigned just
      // above.
      this.LoadKioskProducts();
    }

    public override string ToString()
    {
      return string.Format("TitleRollupProduct {0} {1}", this.ProductId, this.ProductName);
    }

    public Dictionary<string, BarcodeProduct> BarCodeProducts
    {
      get
      {
        // Builds a fresh merged map on each call; when two members carry the same barcode key, the
        // member later in the list wins because the indexer overwrites.
        Dictionary<string, BarcodeProduct> retBarCodes = new Dictionary<string, BarcodeProduct>();
        foreach (ITitleProduct kioskProduct in this._kioskProducts)
          kioskProduct.BarCodeProducts.ToList<KeyValuePair<string, BarcodeProduct>>().ForEach((Action<KeyValuePair<string, BarcodeProduct>>) (x => retBarCodes[x.Key] = x.Value));
        return retBarCodes;
      }
    }

    /// <summary>
    /// Returns the live member list, so changes made through it affect every aggregate below.
    /// </summary>
    public List<ITitleProduct> KioskProducts
    {
      get
      {
        return this._kioskProducts;
      }
    }

    /// <summary>
    /// Set once by the constructor; the group's id and name back ProductGroupId, ProductGroupName
    /// and ProductName.
    /// </summary>
    private ProductGroup _productGroup { get; set; }

    /// <summary>
    /// Example: group ids [10, 20, 30], where 10 belongs to MDV product M, 20 is a standalone movie
    /// and 30 is unknown. This gives members [M, title 20], logs id 30 and makes title 20 primary.
    /// </summary>
    private void LoadKioskProducts()
    {
      try
      {
        this._productGroup.ProductIds.ForEach((Action<long>) (id =>
        {
          if (this._allTitleProducts.ContainsKey(id))
          {
            ITitleProduct title = this._allTitleProducts[id];
            // Only the first MDV containing the title is used; a second title of the same MDV
            // finds it again, and the Contains check below keeps it from being added twice.
            if (this._allMDVProducts.Where<KeyValuePair<long, MDVProduct>>((Func<KeyValuePair<long, MDVProduct>, bool>) (item => item.Value.TitleProducts.Contains(title))).Select<KeyValuePair<long, MDVProduct>, MDVProduct>((Func<KeyValuePair<long, MDVProduct>, MDVProduct>) (item => item.Value)).FirstOrDefault<MDVProduct>() is MDVProduct mdvProduct)
            {
              if (!this._kioskProducts.Contains((ITitleProduct) mdvProduct))
                this._kioskProducts.Add((ITitleProduct) mdvProduct);
            }
            else
              this._kioskProducts.Add(title);
            // A title whose family and type both match Movie, or both match Game, becomes primary;
            // later matches overwrite earlier ones, so the last qualifying id in the group wins.
            if (title.IsMovie && title.TitleType == TitleType.Movie)
              this._primaryProduct = (IKioskProduct) title;
            if (title.IsGame && title.TitleType == TitleType.Game)
              this._primaryProduct = (IKioskProduct) title;
          }
          else
            LogHelper.Instance.Log("TitleRollupProduct.LoadKioskProducts - ProductGroupId {0} has a product id {1} that does not exist.", (object) this._productGroup.ProductGroupId, (object) id);
        }));
        // Without a qualifying title, the first member is used, which may be an MDV product; with
        // no members at all, the rollup is marked invalid and left without a primary.
        if (this._primaryProduct == null)
        {
          if (this._kioskProducts.Count<ITitleProduct>() == 0)
          {
            this.IsValidProduct = false;
            return;
          }
          this._primaryProduct = this._kioskProducts.First<ITitleProduct>();
        }
      }
      finally
      {
        // Runs even on the early return or an exception: an MDV primary yields its PrimaryTitle, a
        // TitleProduct yields itself, and any other type leaves the primary title null.
        if (this._primaryProduct != null)
        {
          if (this._primaryProduct is MDVProduct)
            this._primaryTitle = (this._primaryProduct as MDVProduct).PrimaryTitle;
          else if (this._primaryProduct is TitleProduct)
            this._primaryTitle = this._primaryProduct as TitleProduct;
        }
      }
    }

    public IKioskProduct PrimaryProduct
    {
      get
      {
        return this._primaryProduct;
      }
    }

    public ITitleProduct PrimaryTitle
    {
      get
      {
        return this._primaryTitle;
      }
    }

    /// <summary>
    /// Named after the product group, while ProductId and the other single-title values come from
    /// the primary title.
    /// </summary>
    public override string ProductName
    {
      get
      {
        return this._productGroup.ProductGroupName;
      }
    }

    public override string ProductDescription
    {
      get
      {
        return this._primaryTitle == null ? string.Empty : this._primaryTitle.Description;
      }
    }

    public override bool IsValidProduct
    {
      get
      {
        // Both the flag and every member must be valid; All is true on an empty list, so an empty
        // rollup relies on the flag cleared in LoadKioskProducts.
        return this._isValidProduct && this._kioskProducts.All<ITitleProduct>((Func<ITitleProduct, bool>) (tp => tp.IsValidProduct));
      }
      set
      {
        this._isValidProduct = value;
      }
    }

    public List<long> RequiredAdditionalTitles { get; private set; }

    public List<long> Collections { get; } = new List<long>();

    public long ProductGroupId
    {
      get
      {
        return this._productGroup.ProductGroupId;
      }
    }

    public string ProductGroupName
    {
      get
      {
        return this._productGroup.ProductGroupName;
      }
    }

    public long ProductId
    {
      get
      {
        // Zero when there is no primary title, which also keeps IsEmptyCase false in that case.
        return this._primaryTitle == null ? 0L : this._primaryTitle.ProductId;
      }
    }

    public string RunningTime
    {
      get
      {
        return this._primaryTitle == null ? string.Empty : this._primaryTitle.RunningTime;
      }
    }

    public List<string> Starring
    {
      get
      {
        // Without a primary title a new empty list is returned; otherwise this is the primary
        // title's own list.
        return this._primaryTitle == null ? new List<string>() : this._primaryTitle.Starring;
      }
    }

    public int ProductTypeId
    {
      get
      {
        return this._primaryTitle == null ? 0 : this._primaryTitle.ProductTypeId;
      }
    }

    public TitleType TitleType
    {
      get
      {
        // Defaults to Movie without a primary title; TitleFamily, IsGame and IsMovie all derive
        // from this value.
        return this._primaryTitle == null ? TitleType.Movie : this._primaryTitle.TitleType;
      }
    }

    public TitleFamily TitleFamily
    {
      get
      {
        return this.TitleType.ToFamily();
      }
    }

    public long? RatingId
    {
      get
      {
        return !(this._primaryTitle != null) ? new long?(0L) : this._primaryTitle.RatingId;
      }
    }

    public string LongName
    {
      get
      {
        return this._primaryTitle == null ? string.Empty : this._primaryTitle.LongName;
      }
    }

    public string ImageFile
    {
      get
      {
        return this._primaryTitle == null ? string.Empty : this._primaryTitle.ImageFile;
      }
    }

    public string Description
    {
      get
      {
        return this._primaryTitle == null ? string.Empty : this._primaryTitle.Description;
      }
    }

    public List<long> Genres
    {
      get
      {
        return this._primaryTitle == null ? new List<long>() : this._primaryTitle.Genres;
      }
    }

    public DateTime? ReleaseDate
    {
      get
      {
        // A missing primary title yields the current time here, in DoNotRentDate and in the sort
        // dates.
        return !(this._primaryTitle != null) ? new DateTime?(DateTime.Now) : this._primaryTitle.ReleaseDate;
      }
    }

    public Decimal BoxOfficeGross
    {
      get
      {
        return this._primaryTitle == null ? 0M : this._primaryTitle.BoxOfficeGross;
      }
    }

    public List<string> Directors
    {
      get
      {
        return this._primaryTitle == null ? new List<string>() : this._primaryTitle.Directors;
      }
    }

    public int ComingSoonDays
    {
      get
      {
        return this._primaryTitle == null ? 0 : this._primaryTitle.ComingSoonDays;
      }
    }

    public DateTime? NationalStreetDate
    {
      get
      {
        return !(this._primaryTitle != null) ? new DateTime?(DateTime.Now) : this._primaryTitle.NationalStreetDate;
      }
    }

    public bool ClosedCaptioned
    {
      get
      {
        return this._primaryTitle != null && this._primaryTitle.ClosedCaptioned;
      }
    }

    public DateTime MerchandiseDate
    {
      get
      {
        // With no primary title, the merchandise date is placed ten years ahead of now.
        return this._primaryTitle == null ? DateTime.Now.AddYears(10) : this._primaryTitle.MerchandiseDate;
      }
    }

    public DateTime? DoNotRentDate
    {
      get
      {
        return !(this._primaryTitle != null) ? new DateTime?(DateTime.Now) : this._primaryTitle.DoNotRentDate;
      }
    }

    public bool SellThru
    {
      get
      {
        // This flag and the sellable, rentable, stock and deal checks below are true when any one
        // member has them.
        return this._kioskProducts.Any<ITitleProduct>((Func<ITitleProduct, bool>) (kp => kp.SellThru));
      }
    }

    public bool SellThruNew
    {
      get
      {
        return this._kioskProducts.Any<ITitleProduct>((Func<ITitleProduct, bool>) (kp => kp.SellThruNew));
      }
    }

    public DateTime? SellThruDate
    {
      get
      {
        // Nullable Min and Max skip null values and return null when every member has none or the
        // list is empty.
        return this._kioskProducts.Min<ITitleProduct, DateTime?>((Func<ITitleProduct, DateTime?>) (kp => kp.SellThruDate));
      }
    }

    public Decimal? SellThruPrice
    {
      get
      {
        return this._kioskProducts.Max<ITitleProduct, Decimal?>((Func<ITitleProduct, Decimal?>) (kp => kp.SellThruPrice));
      }
    }

    public string TivoQueryId { get; set; }

    public long? SubPlatformId
    {
      get
      {
        return !(this._primaryTitle != null) ? new long?(0L) : this._primaryTitle.SubPlatformId;
      }
    }

    public string NumberOfPlayersText
    {
      get
      {
        return this._primaryTitle == null ? string.Empty : this._primaryTitle.NumberOfPlayersText;
      }
    }

    public int? DiscNumber
    {
      get
      {
        return this._primaryTitle == null ? new int?(0) : this._primaryTitle.DiscNumber;
      }
    }

    public bool IsGame
    {
      get
      {
        return this.TitleFamily == TitleFamily.Game;
      }
    }

    public bool IsMovie
    {
      get
      {
        return this.TitleFamily == TitleFamily.Movie;
      }
    }

    public bool IsEmptyCase
    {
      get
      {
        return this.ProductId == 1139L;
      }
    }

    public bool IsSellable
    {
      get
      {
        return this._kioskProducts.Any<ITitleProduct>((Func<ITitleProduct, bool>) (kp => kp.IsSellable));
      }
    }

    public bool IsRentable
    {
      get
      {
        return this._kioskProducts.Any<ITitleProduct>((Func<ITitleProduct, bool>) (kp => kp.IsRentable));
      }
    }

    public bool IsSellableAndInStock
    {
      get
      {
        return this._kioskProducts.Any<ITitleProduct>((Func<ITitleProduct, bool>) (kp => kp.IsSellableAndInStock));
      }
    }

    public bool IsRentableAndInStock
    {
      get
      {
        return this._kioskProducts.Any<ITitleProduct>((Func<ITitleProduct, bool>) (kp => kp.IsRentableAndInStock));
      }
    }

    public Decimal PurchasePrice
    {
      get
      {
        // Max over a non-nullable selector throws InvalidOperationException on an empty member
        // list, so this needs at least one member.
        return this._kioskProducts.Max<ITitleProduct, Decimal>((Func<ITitleProduct, Decimal>) (kp => kp.PurchasePrice));
      }
    }

    public IPricingRecord PurchasePriceRecord
    {
      get
      {
        // Pricing records come from the primary title alone and are null when there is none.
        return (IPricingRecord) this._primaryTitle?.PurchasePriceRecord;
      }
    }

    public IList<IPricingRecord> RentalPriceRecords
    {
      get
      {
        return (IList<IPricingRecord>) this._primaryTitle?.RentalPriceRecords;
      }
    }

    public bool DoNotRent
    {
      get
      {
        // All is true for an empty list, so a rollup with no members reports DoNotRent.
        return this._kioskProducts.All<ITitleProduct>((Func<ITitleProduct, bool>) (kp => kp.DoNotRent));
      }
    }

    public bool IsAvailable
    {
      get
      {
        return this._kioskProducts.Any<ITitleProduct>((Func<ITitleProduct, bool>) (kp => kp.IsAvailable));
      }
    }

    public bool ComingSoon
    {
      get
      {
        // Debug-type members are ignored; the rollup is coming soon only if some non-debug member
        // remains and all of them are coming soon.
        List<ITitleProduct> list = this._kioskProducts.Where<ITitleProduct>((Func<ITitleProduct, bool>) (kp => kp.TitleType != TitleType.Debug)).ToList<ITitleProduct>();
        return list.Count != 0 && list.All<ITitleProduct>((Func<ITitleProduct, bool>) (kp => kp.ComingSoon));
      }
    }

    public bool InStock
    {
      get
      {
        return this._kioskProducts.Any<ITitleProduct>((Func<ITitleProduct, bool>) (kp => kp.InStock));
      }
    }

    public bool ShowOutOfStock
    {
      get
      {
        // True only when the list is non-empty and every member shows out of stock; the count
        // check keeps an empty list from passing the All test.
        return this._kioskProducts.Where<ITitleProduct>((Func<ITitleProduct, bool>) (kp => kp.ShowOutOfStock)).ToList<ITitleProduct>().Count != 0 && this._kioskProducts.All<ITitleProduct>((Func<ITitleProduct, bool>) (kp => kp.ShowOutOfStock));
      }
    }

    public bool HasBeenInStock
    {
      get
      {
        return this._kioskProducts.Any<ITitleProduct>((Func<ITitleProduct, bool>) (kp => kp.HasBeenInStock));
      }
    }

    public bool HasNeverBeenInStockAndSortOrderPosition
    {
      get
      {
        // Same non-empty-and-all rule as ShowOutOfStock.
        return this._kioskProducts.Where<ITitleProduct>((Func<ITitleProduct, bool>) (kp => kp.HasNeverBeenInStockAndSortOrderPosition)).ToList<ITitleProduct>().Count != 0 && this._kioskProducts.All<ITitleProduct>((Func<ITitleProduct, bool>) (kp => kp.HasNeverBeenInStockAndSortOrderPosition));
      }
    }

    public bool HasDeal
    {
      get
      {
        return this._kioskProducts.Any<ITitleProduct>((Func<ITitleProduct, bool>) (kp => kp.HasDeal));
      }
    }

    public bool HasMultiNightPrice
    {
      get
      {
        return this._kioskProducts.Any<ITitleProduct>((Func<ITitleProduct, bool>) (kp => kp.HasMultiNightPrice));
      }
    }

    public string SortAlpha
    {
      get
      {
        return this._primaryTitle == null ? string.Empty : this._primaryTitle.SortAlpha;
      }
    }

    public DateTime SortMerchandise
    {
      get
      {
        return this._primaryTitle == null ? DateTime.Now : this._primaryTitle.SortMerchandise;
      }
    }

    public DateTime SortDate
    {
      get
      {
        return this._primaryTitle == null ? DateTime.Now : this._primaryTitle.SortDate;
      }
    }

    public Decimal SortBoxOfficeGross
    {
      get
      {
        return this._primaryTitle == null ? Decimal.Zero : this._primaryTitle.SortBoxOfficeGross;
      }
    }

    public string SortName
    {
      get
      {
        return this._primaryTitle == null ? string.Empty : this._primaryTitle.SortName;
      }
    }

    public long TitleRollupProductGroupId
    {
      get
      {
        return this._primaryTitle == null ? 0L : this._primaryTitle.TitleRollupProductGroupId;
      }
    }

    public Decimal? DigitalRentPrice
    {
      get
      {
        // Taken from the first member in group order rather than from the primary title; null when
        // there are no members.
        return this.KioskProducts.FirstOrDefault<ITitleProduct>()?.DigitalRentPrice;
      }
    }

    public int SortOrderType
    {
      get
      {
        return this._sortOrderType;
      }
      set
      {
        this._sortOrderType = value;
        // Pushes the value into each non-null member so members report the same order as the
        // rollup; SortOrderPosition does the same.
        this.KioskProducts.ForEach((Action<ITitleProduct>) (p =>
        {
          if (p != null)
            p.SortOrderType = value;
        }));
      }
    }

    public int SortOrderPosition
    {
      get
      {
        return this._sortOrderPosition;
      }
      set
      {
        this._sortOrderPosition = value;
        this.KioskProducts.ForEach((Action<ITitleProduct>) (p =>
        {
          if (p != null)
            p.SortOrderPosition = value;
        }));
      }
    }

    public string Studio
    {
      get
      {
        return this._primaryTitle == null ? string.Empty : this._primaryTitle.Studio;
      }
    }

    public DateTime? BraritoPlusEligibleDate
    {
      get
      {
        return this._primaryTitle?.BraritoPlusEligibleDate;
      }
    }

    public bool IsBraritoPlusEligible
    {
      get
      {
        DateTime? braritoPlusEligibleDate = this.BraritoPlusEligibleDate;
        if (!braritoPlusEligibleDate.HasValue)
          return false;
        DateTime? plusEligibleDate = this.BraritoPlusEligibleDate;
        DateTime now = DateTime.Now;
        // True only when a date is present and not after now: a date of yesterday gives true, and
        // tomorrow gives false.
        return plusEligibleDate.GetValueOrDefault() <= now && plusEligibleDate.HasValue;
      }
    }

    public DiscountRestriction DiscountRestriction
    {
      get
      {
        return this._primaryTitle == null ? DiscountRestriction.None : this._primaryTitle.DiscountRestriction;
      }
    }

    public string ProductWebPageUrl
    {
      get
      {
        return this._primaryTitle == null ? string.Empty : this._primaryTitle.ProductWebPageUrl;
      }
    }
  }
}
