/*
 * Wraps one catalog Title and its cached barcode inventory as a kiosk product, exposing the
 * title's fields and deriving availability, rentability, sellability, stock, pricing and a web
 * page address from them. Title metadata is read from _title, per-barcode stock status from
 * _titleCache, store sell permissions from _storeManager, product groups from _profile, and prices
 * from a pricing service fetched lazily from ServiceLocator. Only RequiredAdditionalTitles is
 * computed once, in the constructor. Every other derived property is re-evaluated on each read
 * against DateTime.Now and the current cache, so results can change between calls. The empty-case
 * product id short-circuits most of these checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brarito.Core;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Cache;
using Brarito.Rental.Model.KioskClientService;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Pricing;
using Brarito.Rental.Model.Profile;
using Brarito.Rental.Services.Configuration;
using Brarito.Rental.Services.KioskClientService.Product;

namespace Brarito.Rental.Services.KioskProduct
{
      public class TitleProduct : KioskProduct, ITitleProduct
      {
            /// <summary>
            /// Barcode statuses that count as in stock: InStock is true as soon as any barcode
            /// product carries one of these exact, case-sensitive strings.
            /// </summary>
            private readonly List<string> _availableStatuses = new List<string>
            {
                  "Known",
                  "Thinned",
                  "Redeployment",
                  "Rebalancing"
            };

            private Title _title;
            private TitleCache _titleCache;

            private TitleType _titleType;
            private IProfileDataInstance _profile;
            private IStoreManager _storeManager;
            private IPricingService _pricingService;
            /// <summary>
            /// Lazily filled by TitleRollupProductGroupId, where zero means not yet found.
            /// </summary>
            private long _titleRollupProductGroupId;

            /// <summary>
            /// The title, cache, profile and store manager are kept by reference, so later reads
            /// see any changes made to those objects. The titleType argument is stored, but the
            /// TitleType property derives its value from _title.ProductTypeId instead.
            /// </summary>
            public TitleProduct(Title title, TitleCache titleCache, TitleType titleType, IProfileDataInstance profile, Store store, IStoreManager storeManager)
                  : base(store)
            {
                  KioskProductType = Model.KioskProduct.KioskProductType.TitleProduct;
                  _title = title;
                  _titleCache = titleCache;
                  _titleType = titleType;
                  _profile = profile;
                  _storeManager = storeManager;
                  // Must run after _profile and _title are assigned, because
                  // GetRequiredAdditionalTitles reads both and returns an empty list if either is
                  // null.
                  RequiredAdditionalTitles = GetRequiredAdditionalTitles();
            }

            public Dictionary<string, BarcodeProduct> BarCodeProducts
            {
                  get { return _titleCache.BarcodeProducts; }
            }

            public override string ToString()
            {
                  return string.Format("TitleProduct {0} {1}", ProductId, ProductName);
            }

            #region ITitleData Members

            public override string ProductName
            {
                  get { return _title.LongName; }
            }

            public override string ProductDescription
            {
                  get { return _title.Description; }
            }

            public long ProductId
            {
                  get { return _title.ProductId; }
            }

            public string RunningTime
            {
                  get { return _title.RunningTime; }
            }

            public List<string> Starring
            {
                  get { return _title.Starring; }
            }

            public int ProductTypeId
            {
                  get { return _title.ProductTypeId; }
            }

            /// <summary>
            /// Computed from the title's ProductTypeId on every read rather than taken from
            /// _titleType.
            /// </summary>
            public TitleType TitleType
            {
                  get { return GetTitleTypeFromProductTypeId(_title.ProductTypeId); }
            }

            /// <summary>
            /// Falls back to VHS for any id that is not a defined TitleType value. For example, an
            /// id with no matching enum member yields VHS instead of an out-of-range enum value.
            /// </summary>
            public static TitleType GetTitleTypeFromProductTypeId(int productTypeId)
            {
                  TitleType retTitleType = TitleType.VHS;
                  if (Enum.IsDefined(typeof(TitleType), productTypeId))
                  {
                        retTitleType = (TitleType)productTypeId;
                  }
                  return retTitleType;
            }

            public TitleFamily TitleFamily
            {
                  get { return TitleType.ToFamily(); }
            }

            public long? RatingId
            {
                  get { return _title.RatingId; }
            }

            public string LongName
            {
                  get { return _title.LongName; }
            }

            public string ImageFile
            {
                  get { return _title.ImageFile; }
            }

            public string Description
            {
                  get { return _title.Description; }
            }

            public List<long> Genres
            {
                  get { return _title.Genres; }
            }

            public DateTime? ReleaseDate
            {
                  get { return _title.ReleaseDate; }
            }

            public decimal BoxOfficeGross
            {
                  get { return _title.BoxOfficeGross; }
            }

            public List<string> Directors
            {
                  get { return _title.Directors; }
            }

            public int ComingSoonDays
            {
                  get { return _title.ComingSoonDays; }
            }

            public DateTime? NationalStreetDate
            {
                  get { return _title.NationalStreetDate; }
            }

            public bool ClosedCaptioned
            {
                  get { return _title.ClosedCaptioned; }
            }

            /// <summary>
            /// A missing merchandise date is treated as ten years from now, so IsAvailable stays
            /// false for such titles unless they are BraritoEGames titles.
            /// </summary>
            public DateTime MerchandiseDate
            {
                  get { return (_title.MerchandiseDate ?? DateTime.Now.AddYears(10)); }
            }

            public DateTime? DoNotRentDate
            {
                  get { return _title.DoNotRentDate; }
            }

            public bool SellThru
            {
                  get { return _title.SellThru; }
            }

            public bool SellThruNew
            {
                  get { return _title.SellThruNew; }
            }

            public DateTime? SellThruDate
            {
                  get { return _title.SellThruDate; }
            }

            public decimal? SellThruPrice
            {
                  get { return _title.SellThruPrice; }
            }

            public long? SubPlatformId
            {
                  get { return _title.SubPlatformId; }
            }

            public String NumberOfPlayersText
            {
                  get { return _title.NumberOfPlayersText; }
            }

            public int? DiscNumber
            {
                  get { return _title.DiscNumber; }
            }

            public bool IsGame
            {
                  get { return TitleFamily == TitleFamily.Game; }
            }

            public bool IsMovie
            {
                  get { return TitleFamily == TitleFamily.Movie; }
            }

            /// <summary>
            /// Compares against a fixed product id; ComingSoon repeats the same literal.
            /// </summary>
            public bool IsEmptyCase
            {
                  get { return ProductId == 1139L; }
            }

            /// <summary>
            /// Product ids of the other titles in this title's multi-disc group, set once by the
            /// constructor; a non-empty list makes HasDeal false.
            /// </summary>
            public List<long> RequiredAdditionalTitles { get; private set; }

            public List<long> Collections { get; } = new List<long>();

            public string TivoQueryId { get; set; }

            /// <summary>
            /// Games are never sellable here, even when PriceEngineIsSellable would allow it, and
            /// every other title also needs a positive purchase price.
            /// </summary>
            public bool IsSellable
            {
                  get
                  {
                        if (IsEmptyCase)
                        {
                              return true;
                        }
                        // If we don't want any titles in games to be sellable disable this.
                        if (TitleFamily == TitleFamily.Game)
                        {
                              return false;
                        }
                        return (PriceEngineIsSellable && PurchasePrice > 0.0m);
                  }
            }

            /// <summary>
            /// Gate that PurchasePrice uses before asking the pricing service. A title passes only
            /// if it is not past its do-not-rent date, is valid, is flagged SellThru, is available,
            /// and the store allows selling used titles of its family.
            /// </summary>
            private bool PriceEngineIsSellable
            {
                  get
                  {
                        // empty case is always sellable
                        if (IsEmptyCase)
                        {
                              return true;
                        }

                        if (DoNotRent || !IsValidProduct || !SellThru || !IsAvailable)
                        {
                              return false;
                        }

                        if (IsGame && !_storeManager.CanSellUsedGames)
                        {
                              return false;
                        }

                        if (IsMovie && !_storeManager.CanSellUsedMovies)
                        {
                              return false;
                        }
                        return true;
                  }
            }

            /// <summary>
            /// The empty case is always rentable. Otherwise a title needs to be valid, not past its
            /// do-not-rent date, not a BraritoEGames title, not in the game family, and already
            /// past its merchandise date.
            /// </summary>
            public bool IsRentable
            {
                  get
                  {
                        if (IsEmptyCase)
                        {
                              return true;
                        }

                        if (DoNotRent || !IsValidProduct)
                        {
                              return false;
                        }

                        // titles marked with TitleType of BraritoEGames (e-games) are not rentable
                        if (TitleType == TitleType.BraritoEGames)
                        {
                              return false;
                        }

                        if (TitleFamily == TitleFamily.Game)
                        {
                              return false;
                        }

                        return IsAvailable;
                  }
            }

            public bool IsSellableAndInStock
            {
                  get { return IsSellable && InStock; }
            }

            public bool IsRentableAndInStock
            {
                  get { return IsRentable && InStock; }
            }

            /// <summary>
            /// Zero whenever PriceEngineIsSellable fails, so IsSellable cannot pass on a price
            /// alone. A missing pricing record also gives zero.
            /// </summary>
            public decimal PurchasePrice
            {
                  get
                  {
                        if (IsEmptyCase)
                              return PricingService.GetEmptyCasePrice();

                        if (this.PriceEngineIsSellable)
                              return PurchasePriceRecord?.Purchase ?? 0.0m;

                        return 0.0m;
                  }
            }

            /// <summary>
            /// Never returns null. The empty case gets a fresh record holding the empty-case price,
            /// and a null result from the pricing service is replaced by a record with a zero
            /// purchase price.
            /// </summary>
            public IPricingRecord PurchasePriceRecord
            {
                  get
                  {
                        if (IsEmptyCase)
                              return new PricingRecord() {Purchase = this.PricingService.GetEmptyCasePrice()};

                        var record = PricingService.GetPurchasePricing(this);
                        if (record == null)
                        {
                              record = new PricingRecord(){Purchase = 0.0M};
                        }

                        return record;
                  }
            }

            public IList<IPricingRecord> RentalPriceRecords
            {
                  get { return PricingService.GetProductPricingRecords(ProductId); }
            }

            private IConfiguration Config
            {
                  get { return Configuration.Configuration.Instance; }
            }

            private IPricingService PricingService
            {
                  // Resolved from ServiceLocator on first use and cached. If the lookup returns
                  // null, it is retried on the next access.
                  get { return _pricingService ?? (_pricingService = ServiceLocator.Instance.GetService<IPricingService>()); }
            }

            /// <summary>
            /// Adds purchase tax only when the store's State equals "MD" and the chosen rate is
            /// positive; the rate is a percentage. Example: price 4.00 at rate 6 gives 4.00 * 1.06
            /// = 4.24, rounded to two decimals. With no store, an empty state or a zero rate, the
            /// price comes back unchanged.
            /// </summary>
            private decimal GetAdjustedPurchasePrice(decimal price)
            {
                  if (_store == null || string.IsNullOrEmpty(_store.State))
                        return price;

                  if (_store.State == "MD")
                  {
                        // BraritoEGames titles use the digital tax rate. Every other title type
                        // uses the physical purchase tax rate.
                        var rate = TitleType == TitleType.BraritoEGames
                              ? _store.DigitalPurchaseTaxRate
                              : _store.PurchaseTaxRate;

                        if (rate > 0)
                              return Math.Round((price*((rate/100M) + 1M)), 2);
                  }
                  return price;
            }

            /// <summary>
            /// Searches the profile's product groups whose type id is 1 for one containing this
            /// ProductId. If several match, the last one enumerated wins. A positive result is
            /// cached, but when nothing is found the value stays 0 and the search runs again on the
            /// next read.
            /// </summary>
            public long TitleRollupProductGroupId
            {
                  get
                  {
                        if (_titleRollupProductGroupId > 0)
                        {
                              return _titleRollupProductGroupId;
                        }
                        _profile?.ProductGroups?.Where(pair => pair.Value.ProductGroupTypeId == 1).ForEach(pair =>
                        {
                              if (pair.Value.ProductIds.Contains(ProductId))
                              {
                                    _titleRollupProductGroupId = pair.Value.ProductGroupId;
                              }
                        });
                        return _titleRollupProductGroupId;
                  }
            }

            public bool DoNotRent
            {
                  // True once the do-not-rent date has arrived, inclusive of the exact instant; a
                  // title with no such date is never blocked here.
                  get { return (DoNotRentDate.HasValue && DoNotRentDate.Value <= DateTime.Now); }
            }

            public bool IsAvailable
            {
                  get
                  {
                        // titles marked with TitleType of BraritoEGames (e-games) are always available
                        if (TitleType == TitleType.BraritoEGames)
                        {
                              return true;
                        }

                        // Strictly after the merchandise date; combined with the ten-year default,
                        // titles without a date stay unavailable.
                        return (DateTime.Now > MerchandiseDate);
                  }
            }

            /// <summary>
            /// Order matters. Blocked, invalid, empty-case, BraritoEGames, SellFulfillment and
            /// already-available titles are excluded first. An unavailable title that is already in
            /// stock is then coming soon regardless of distance.
            /// </summary>
            public bool ComingSoon
            {
                  get
                  {
                        if (DoNotRent || !IsValidProduct)
                        {
                              return false;
                        }

                        if (ProductId == 1139L)
                        {
                              return false;
                        }

                        // titles marked with TitleType of BraritoEGames (e-games) are never coming soon
                        if (TitleType == TitleType.BraritoEGames || TitleType == TitleType.SellFulfillment)
                        {
                              return false;
                        }

                        if (IsAvailable)
                        {
                              return false;
                        }

                        if (this.InStock) return true;

                        // TimeSpan.Days truncates toward zero. A merchandise date 6.9 days away
                        // gives 6, which passes when ComingSoonDays is 6 or more.
                        return (MerchandiseDate - DateTime.Now).Days <= ComingSoonDays;
                  }
            }

            public bool InStock
            {
                  get
                  {
                        // A null barcode dictionary counts as out of stock rather than throwing.
                        return BarCodeProducts != null && BarCodeProducts.Any(b => _availableStatuses.Contains(b.Value.Status));
                  }
            }

            /// <summary>
            /// Decides whether to show an out-of-stock marker for a title that has no qualifying
            /// barcode status.
            /// </summary>
            public bool ShowOutOfStock
            {
                  get
                  {
                        if (InStock)
                              return false;

                        // titles marked with TitleType of BraritoEGames (e-games) don't show as OOS
                        if (TitleType == TitleType.BraritoEGames)
                        {
                              return false;
                        }

                        // A never-stocked title with a positive sort position is shown as out of
                        // stock, ahead of the HasBeenInStock test that would otherwise hide it.
                        if (HasNeverBeenInStockAndSortOrderPosition)
                              return true;

                        if (!HasBeenInStock)
                              return false;

                        if (_titleCache.ThinnedOut)
                              return false;

                        // Reading .Value is reached only after HasBeenInStock has confirmed the
                        // date exists. The marker shows for under 25 whole days after that date.
                        // Example: 24 days later shows it, 25 days later does not.
                        return (DateTime.Now.Date - _titleCache.LastDateOutOfStock.Value).Days < 25;
                  }
            }

            /// <summary>
            /// Based solely on whether the cache holds a LastDateOutOfStock value.
            /// </summary>
            public bool HasBeenInStock
            {
                  get
                  {
                        if (!_titleCache.LastDateOutOfStock.HasValue)
                              return false;

                        return true;
                  }
            }

            public bool HasNeverBeenInStockAndSortOrderPosition
            {
                  get
                  {
                        if (!InStock && !HasBeenInStock && SortOrderPosition > 0)
                              return true;

                        return false;
                  }
            }

            /// <summary>
            /// Looks up the pricing service directly instead of using the cached PricingService.
            /// Any entry in RequiredAdditionalTitles suppresses every deal, and a missing service
            /// or record list yields false.
            /// </summary>
            public bool HasDeal
            {
                  get
                  {
                        var pricingService = ServiceLocator.Instance.GetService<IPricingService>();
                        var pricing = pricingService?.GetProductPricingRecords(_title.ProductId);
                        // Evaluated once, outside the lambda, so the same flag applies to every
                        // pricing record.
                        var hasMdvWorkaround = RequiredAdditionalTitles.Count > 0;

                        return pricing?.Any(pr => pr != null && pr.IsDeal && !hasMdvWorkaround) ?? false;
                  }
            }

            public bool HasMultiNightPrice
            {
                  get
                  {
                        var pricingService = ServiceLocator.Instance.GetService<IPricingService>();
                        var pricing = pricingService?.GetProductPricingRecords(_title.ProductId);

                        return pricing?.Any(pr => pr != null && pr.IsMultiNightPrice) ?? false;
                  }
            }

            /// <summary>
            /// SortAlpha and SortName return the same lowercased SortName.
            /// </summary>
            public string SortAlpha
            {
                  get { return _title.SortName.ToLower(); }
            }

            /// <summary>
            /// Unlike MerchandiseDate, a missing date sorts as the current moment, not ten years
            /// ahead.
            /// </summary>
            public DateTime SortMerchandise
            {
                  get { return (_title.MerchandiseDate ?? DateTime.Now); }
            }

            public DateTime SortDate
            {
                  get { return (_title.SortDate ?? DateTime.Now); }
            }

            public decimal SortBoxOfficeGross
            {
                  get { return (_title.BoxOfficeGross); }
            }

            public string SortName
            {
                  get { return _title.SortName.ToLower(); }
            }
            #endregion

            #region Methods

            /// <summary>
            /// Looks this title up in the profile's multi-disc cross-reference. If it is found, the
            /// method returns every other product id in the referenced product group, leaving out
            /// this title's own id. Otherwise it returns an empty list.
            /// </summary>
            private List<long> GetRequiredAdditionalTitles()
            {
                  var ret = new List<long>();
                  if (_profile != null && _title != null && _profile.MultiDiscWorkaroundXREF.ContainsKey(_title.ProductId))
                  {
                        var productGroupId = _profile.MultiDiscWorkaroundXREF[_title.ProductId].ProductGroupId;
                        var titles = _profile.ProductGroups[productGroupId];
                        ret.AddRange(titles.ProductIds.Where(i => i != _title.ProductId));
                  }
                  return ret;
            }

            #endregion

            #region TitleData Stub
            /// <summary>
            /// Returns the lower of the HD and SD digital rent prices, or null if both are missing.
            /// </summary>
            public decimal? DigitalRentPrice
            {
                  get
                  {
                        decimal? lowestDigitalPrice = null;

                        if(_title.DigitalSDRentPrice != null || _title.DigitalHDRentPrice != null)
                        {
                            // When only one price exists, both variables fall back to it, so
                            // Math.Min returns that price. Example: SD 3.99 and HD 4.99 give 3.99;
                            // SD null and HD 4.99 give 4.99.
                            var hdPrice = _title.DigitalHDRentPrice ?? _title.DigitalSDRentPrice;
                            var sdPrice = _title.DigitalSDRentPrice ?? _title.DigitalHDRentPrice;
                            lowestDigitalPrice = Math.Min(hdPrice.Value, sdPrice.Value);
                        }

                        return lowestDigitalPrice;
                  }
            }

            #endregion

            #region Implementation of ITitleProduct

            public int SortOrderType { get; set; }

            public int SortOrderPosition { get; set; }

            public string Studio
            {
                get { return _title.Studio; }
            }

            public DateTime? BraritoPlusEligibleDate => _title.BraritoPlusEligibleDate;

            /// <summary>
            /// The lifted comparison is false when BraritoPlusEligibleDate is null, so titles
            /// without a date are never eligible.
            /// </summary>
            public bool IsBraritoPlusEligible => BraritoPlusEligibleDate <= DateTime.Now;

            public DiscountRestriction DiscountRestriction => _title.DiscountRestriction;

            /// <summary>
            /// Prefers the product page returned by the kiosk client service for this title id. If
            /// the service, its response or its page is missing or empty, it builds the address
            /// from the title's long name.
            /// </summary>
            public string ProductWebPageUrl
            {
                  get
                  {
                        // Each null-conditional step lets a missing service, product client or
                        // response fall through to the built address instead of throwing.
                        var titleProductDetailResponse =
                              ServiceLocator.Instance.GetService<Model.KioskClientService.IKioskClientService>()?.Product
                                    ?.ProductsByTitleIds(new ProductByTitleIdsRequest()
                                    {
                                          TitleIds ={_title.ProductId}
                                    });
                        var titleProductDetails =  titleProductDetailResponse?.Products?.FirstOrDefault();
                        if (!string.IsNullOrEmpty(titleProductDetails?.ProductPage))
                        {
                              return titleProductDetails.ProductPage;
                        }

                        const string baseUrl = "https://www.movie-kiosk.example/movies/";
                        // Lowercases the name and drops one trailing ")" before the replacements.
                        // Example: "Up (2009)" becomes "up (2009", then "(" to "-" gives "up
                        // -2009", then the space gives "up--2009", then "--" collapses it to
                        // "up-2009".
                        var titleName = _title.LongName.ToLower();
                        if (titleName.EndsWith(")"))
                        {
                              titleName = titleName.Remove(titleName.Length -1, 1);
                        }

                        // The replacements run in sequence, so their order matters. Separators
                        // become hyphens, doubled hyphens collapse once, listed punctuation is
                        // dropped, and "+", "$", "#", "@" and "=" are spelled out as words.
                        titleName = titleName
                              .Replace(@"\s", "-")
                              .Replace("(", "-")
                              .Replace(")", "-")
                              .Replace("/", "-")
                              .Replace(":", "-")
                              .Replace(" ", "-")
                              .Replace("--", "-")
                              .Replace("'", "")
                              .Replace("*", "")
                              .Replace("?", "")
                              .Replace(".", "")
                              .Replace("!", "")
                              .Replace(",", "")
                              .Replace("%", "")
                              .Replace(">", "")
                              .Replace("<", "")
                              .Replace("+", "and")
                              .Replace("$", "s")
                              .Replace("#", "number")
                              .Replace("@", "at")
                              .Replace("=", "equals");

                        var cultureTitleUrl = $"{baseUrl}{titleName}";
                        return cultureTitleUrl;
                  }
            }

            #endregion
      }
}
