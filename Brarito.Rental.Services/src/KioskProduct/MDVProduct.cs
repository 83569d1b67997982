/*
 * Presents a multi-disc product group as one title product for the kiosk. The constructor stores
 * the group, the lookup of all title products and the profile, then calls LoadTitles. LoadTitles
 * collects each disc's title for the group's product ids and picks the disc numbered 1 as the
 * primary title. Most descriptive properties forward to that primary title and fall back to fixed
 * defaults when there is none. Validity, stock, do-not-rent and out-of-stock flags instead combine
 * the flags of every loaded disc.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brarito.Core;
using Brarito.Rental.Model.Cache;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Pricing;
using Brarito.Rental.Model.Profile;

namespace Brarito.Rental.Services.KioskProduct
{
	public class MDVProduct : KioskProduct, ITitleProduct
	{
		private Dictionary<long, ITitleProduct> _allTitleProducts;

		private IProfileDataInstance _profile;

		private ITitleProduct _primaryTitle;

		/// <summary>
		/// One entry per group product id found in the lookup, in group order, including discs that
		/// lack a disc number.
		/// </summary>
		protected List<ITitleProduct> _titleProducts = new List<ITitleProduct>();

		/// <summary>
		/// Builds a new dictionary on each read by merging every disc's barcodes, so edits to the
		/// result do not reach the titles. Dictionary.Add throws ArgumentException if the same
		/// barcode key appears on two discs.
		/// </summary>
		public Dictionary<string, BarcodeProduct> BarCodeProducts
		{
			get
			{
				Dictionary<string, BarcodeProduct> retBarCodes = new Dictionary<string, BarcodeProduct>();
				foreach (ITitleProduct i in _titleProducts)
				{
					foreach (KeyValuePair<string, BarcodeProduct> barCodeProduct in i.BarCodeProducts.ToList())
					{
						retBarCodes.Add(barCodeProduct.Key, barCodeProduct.Value);
					}
				}
				return retBarCodes;
			}
		}

		private ProductGroup _productGroup { get; set; }

		public ITitleProduct PrimaryTitle => _primaryTitle;

		/// <summary>
		/// Comes from the group rather than the primary title, so it is available even when no disc
		/// 1 was found.
		/// </summary>
		public override string ProductName => _productGroup.ProductGroupName;

		public override string ProductDescription
		{
			get
			{
				if (_primaryTitle != null)
				{
					return _primaryTitle.Description;
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// True only when this product's own flag is set and every disc is valid. With no loaded
		/// discs, All returns true, so the result then rests on the flag alone.
		/// </summary>
		public override bool IsValidProduct
		{
			get
			{
				if (_isValidProduct)
				{
					return _titleProducts.All((ITitleProduct tp) => tp.IsValidProduct);
				}
				return false;
			}
			set
			{
				_isValidProduct = value;
			}
		}

		public long ProductGroupId => _productGroup.ProductGroupId;

		public string ProductGroupName => _productGroup.ProductGroupName;

		public List<ITitleProduct> TitleProducts => _titleProducts;

		/// <summary>
		/// Without a primary title this is 0, which ToString also shows.
		/// </summary>
		public long ProductId
		{
			get
			{
				if (_primaryTitle != null)
				{
					return _primaryTitle.ProductId;
				}
				return 0L;
			}
		}

		public string RunningTime
		{
			get
			{
				if (_primaryTitle != null)
				{
					return _primaryTitle.RunningTime;
				}
				return string.Empty;
			}
		}

		public List<string> Starring
		{
			get
			{
				if (_primaryTitle != null)
				{
					return _primaryTitle.Starring;
				}
				return new List<string>();
			}
		}

		public int ProductTypeId
		{
			get
			{
				if (_primaryTitle != null)
				{
					return _primaryTitle.ProductTypeId;
				}
				return 0;
			}
		}

		public TitleType TitleType
		{
			get
			{
				if (_primaryTitle != null)
				{
					return _primaryTitle.TitleType;
				}
				return TitleType.None;
			}
		}

		/// <summary>
		/// Derived from TitleType, so with no primary title it is whatever TitleType.None maps to.
		/// IsGame and IsMovie below are based on this family.
		/// </summary>
		public TitleFamily TitleFamily => TitleType.ToFamily();

		/// <summary>
		/// Like several fallbacks below, this returns a concrete value (0) rather than null when
		/// there is no primary title.
		/// </summary>
		public long? RatingId
		{
			get
			{
				if (_primaryTitle != null)
				{
					return _primaryTitle.RatingId;
				}
				return 0L;
			}
		}

		public string LongName
		{
			get
			{
				if (_primaryTitle != null)
				{
					return _primaryTitle.LongName;
				}
				return string.Empty;
			}
		}

		public string ImageFile
		{
			get
			{
				if (_primaryTitle != null)
				{
					return _primaryTitle.ImageFile;
				}
				return string.Empty;
			}
		}

		public string Description
		{
			get
			{
				if (_primaryTitle != null)
				{
					return _primaryTitle.Description;
				}
				return string.Empty;
			}
		}

		public List<long> Genres
		{
			get
			{
				if (_primaryTitle != null)
				{
					return _primaryTitle.Genres;
				}
				return new List<long>();
			}
		}

		/// <summary>
		/// With no primary title the date properties report the current time at the moment of the
		/// call, so repeated reads differ.
		/// </summary>
		public DateTime? ReleaseDate
		{
			get
			{
				if (_primaryTitle != null)
				{
					return _primaryTitle.ReleaseDate;
				}
				return DateTime.Now;
			}
		}

		public decimal BoxOfficeGross
		{
			get
			{
				if (_primaryTitle != null)
				{
					return _primaryTitle.BoxOfficeGross;
				}
				return 0m;
			}
		}

		public List<string> Directors
		{
			get
			{
				if (_primaryTitle != null)
				{
					return _primaryTitle.Directors;
				}
				return new List<string>();
			}
		}

		public int ComingSoonDays
		{
			get
			{
				if (_primaryTitle != null)
				{
					return _primaryTitle.ComingSoonDays;
				}
				return 0;
			}
		}

		public DateTime? NationalStreetDate
		{
			get
			{
				if (_primaryTitle != null)
				{
					return _primaryTitle.NationalStreetDate;
				}
				return DateTime.Now;
			}
		}

		public bool ClosedCaptioned
		{
			get
			{
				if (_primaryTitle != null)
				{
					return _primaryTitle.ClosedCaptioned;
				}
				return false;
			}
		}

		public DateTime MerchandiseDate
		{
			get
			{
				if (_primaryTitle != null)
				{
					return _primaryTitle.MerchandiseDate;
				}
				// Without a primary title the merchandise date is pushed ten years ahead of now.
				return DateTime.Now.AddYears(10);
			}
		}

		public DateTime? DoNotRentDate
		{
			get
			{
				if (_primaryTitle != null)
				{
					return _primaryTitle.DoNotRentDate;
				}
				return DateTime.Now;
			}
		}

		public bool SellThru
		{
			get
			{
				if (_primaryTitle != null)
				{
					return _primaryTitle.SellThru;
				}
				return false;
			}
		}

		public bool SellThruNew
		{
			get
			{
				if (_primaryTitle != null)
				{
					return _primaryTitle.SellThruNew;
				}
				return false;
			}
		}

		public DateTime? SellThruDate
		{
			get
			{
				if (_primaryTitle != null)
				{
					return _primaryTitle.SellThruDate;
				}
				return DateTime.Now;
			}
		}

		public decimal? SellThruPrice
		{
			get
			{
				if (_primaryTitle != null)
				{
					return _primaryTitle.SellThruPrice;
				}
				// default(decimal) gives 0, not null, when there is no primary title.
				return default(decimal);
			}
		}

		public long? SubPlatformId
		{
			get
			{
				if (_primaryTitle != null)
				{
					return _primaryTitle.SubPlatformId;
				}
				return 0L;
			}
		}

		public string NumberOfPlayersText
		{
			get
			{
				if (_primaryTitle != null)
				{
					return _primaryTitle.NumberOfPlayersText;
				}
				return string.Empty;
			}
		}

		public int? DiscNumber
		{
			get
			{
				if (_primaryTitle != null)
				{
					return _primaryTitle.DiscNumber;
				}
				return 0;
			}
		}

		public bool IsGame => TitleFamily == TitleFamily.Game;

		public bool IsMovie => TitleFamily == TitleFamily.Movie;

		public bool IsEmptyCase => ProductId == 1139L;

		/// <summary>
		/// A group is never reported as sellable, so IsSellableAndInStock below is always false.
		/// </summary>
		public bool IsSellable => false;

		public bool IsRentable
		{
			get
			{
				if (_primaryTitle != null)
				{
					return _primaryTitle.IsRentable;
				}
				return false;
			}
		}

		public bool IsSellableAndInStock => IsSellable && InStock;

		/// <summary>
		/// Needs the primary disc to be rentable and every disc to be in stock. For example, a
		/// two-disc set with disc 2 out of stock is not rentable-and-in-stock.
		/// </summary>
		public bool IsRentableAndInStock => IsRentable && InStock;

		public decimal PurchasePrice
		{
			get
			{
				if (_primaryTitle != null)
				{
					return _primaryTitle.PurchasePrice;
				}
				return 0m;
			}
		}

		public IPricingRecord PurchasePriceRecord => _primaryTitle?.PurchasePriceRecord;

		public IList<IPricingRecord> RentalPriceRecords => _primaryTitle?.RentalPriceRecords;

		public long TitleRollupProductGroupId => _primaryTitle?.TitleRollupProductGroupId ?? 0;

		/// <summary>
		/// The group is blocked from rent if any single disc is marked do-not-rent.
		/// </summary>
		public bool DoNotRent => _titleProducts.Any((ITitleProduct tp) => tp.DoNotRent);

		public bool IsAvailable
		{
			get
			{
				if (_primaryTitle != null)
				{
					return _primaryTitle.IsAvailable;
				}
				return false;
			}
		}

		public bool ComingSoon
		{
			get
			{
				if (_primaryTitle != null)
				{
					return _primaryTitle.ComingSoon;
				}
				return false;
			}
		}

		/// <summary>
		/// Every disc must be in stock. For an empty disc list All returns true.
		/// </summary>
		public bool InStock => _titleProducts.All((ITitleProduct tp) => tp.InStock);

		public bool ShowOutOfStock => _titleProducts.Any((ITitleProduct tp) => tp.ShowOutOfStock);

		public bool HasBeenInStock
		{
			get
			{
				if (_primaryTitle != null)
				{
					return _primaryTitle.HasBeenInStock;
				}
				return false;
			}
		}

		/// <summary>
		/// The first check returns false when no disc has the flag, which also covers an empty
		/// list. Otherwise every disc must have it. For example, three discs with two flagged gives
		/// false.
		/// </summary>
		public bool HasNeverBeenInStockAndSortOrderPosition
		{
			get
			{
				if (_titleProducts.Where((ITitleProduct tp) => tp.HasNeverBeenInStockAndSortOrderPosition).ToList().Count == 0)
				{
					return false;
				}
				return _titleProducts.All((ITitleProduct tp) => tp.HasNeverBeenInStockAndSortOrderPosition);
			}
		}

		public bool HasDeal
		{
			get
			{
				// Pricing records are looked up by the primary title's product id through the
				// service locator. A missing pricing service or a null record list yields false.
				IList<IPricingRecord> records = ServiceLocator.Instance.GetService<IPricingService>()?.GetProductPricingRecords(_primaryTitle.ProductId);
				if (records == null)
				{
					return false;
				}
				// Null entries in the list count as not a deal.
				return records.Any((IPricingRecord pr) => pr?.IsDeal ?? false);
			}
		}

		public bool HasMultiNightPrice
		{
			get
			{
				// Uses the same lookup as HasDeal and the same null handling, but tests for a
				// multi-night price.
				IList<IPricingRecord> records = ServiceLocator.Instance.GetService<IPricingService>()?.GetProductPricingRecords(_primaryTitle.ProductId);
				if (records == null)
				{
					return false;
				}
				return records.Any((IPricingRecord pr) => pr?.IsMultiNightPrice ?? false);
			}
		}

		public string SortAlpha
		{
			get
			{
				if (_primaryTitle != null)
				{
					return _primaryTitle.SortAlpha;
				}
				return string.Empty;
			}
		}

		public DateTime SortMerchandise
		{
			get
			{
				if (_primaryTitle != null)
				{
					return _primaryTitle.SortMerchandise;
				}
				return DateTime.Now;
			}
		}

		public DateTime SortDate
		{
			get
			{
				if (_primaryTitle != null)
				{
					return _primaryTitle.SortDate;
				}
				return DateTime.Now;
			}
		}

		public decimal SortBoxOfficeGross
		{
			get
			{
				if (_primaryTitle != null)
				{
					return _primaryTitle.SortBoxOfficeGross;
				}
				return 0m;
			}
		}

		public string SortName
		{
			get
			{
				if (_primaryTitle != null)
				{
					return _primaryTitle.SortName;
				}
				return string.Empty;
			}
		}

		public List<long> RequiredAdditionalTitles { get; private set; }

		public List<long> Collections { get; } = new List<long>();

		public decimal? DigitalRentPrice => _primaryTitle?.DigitalRentPrice;

		public string TivoQueryId { get; set; }

		public int SortOrderType { get; set; }

		public int SortOrderPosition { get; set; }

		public string Studio
		{
			get
			{
				if (_primaryTitle != null)
				{
					return _primaryTitle.Studio;
				}
				return string.Empty;
			}
		}

		public DateTime? BraritoPlusEligibleDate => _primaryTitle?.BraritoPlusEligibleDate;

		/// <summary>
		/// Compares a nullable date, so a null eligible date makes this false. A date equal to now
		/// counts as eligible.
		/// </summary>
		public bool IsBraritoPlusEligible => BraritoPlusEligibleDate <= DateTime.Now;

		public DiscountRestriction DiscountRestriction
		{
			get
			{
				if (_primaryTitle != null)
				{
					return _primaryTitle.DiscountRestriction;
				}
				return DiscountRestriction.None;
			}
		}

		public string ProductWebPageUrl
		{
			get
			{
				if (_primaryTitle != null)
				{
					return _primaryTitle.ProductWebPageUrl;
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// The fields must be assigned before LoadTitles runs, because it reads the group and the
		/// title lookup.
		/// </summary>
		public MDVProduct(ProductGroup productGroup, Dictionary<long, ITitleProduct> titleProducts, IProfileDataInstance profile, Store store)
			: base(store)
		{
			base.KioskProductType = KioskProductType.Mdv;
			_productGroup = productGroup;
			_allTitleProducts = titleProducts;
			_profile = profile;
			LoadTitles();
		}

		public override string ToString()
		{
			return $"MDVProduct {ProductId} {ProductName}";
		}

		/// <summary>
		/// Walks the group's product ids in order. An id missing from the lookup, or a disc without
		/// a disc number, marks the product invalid and is logged. A missing id is skipped, while a
		/// numberless disc is still added to the list. A disc numbered 1 becomes the primary title;
		/// if several are numbered 1, the last one wins. This method only ever sets the validity
		/// flag to false.
		/// </summary>
		private void LoadTitles()
		{
			_productGroup.ProductIds.ForEach(delegate(long id)
			{
				if (_allTitleProducts.ContainsKey(id))
				{
					ITitleProduct titleProduct = _allTitleProducts[id];
					_titleProducts.Add(titleProduct);
					if (!titleProduct.DiscNumber.HasValue)
					{
						IsValidProduct = false;
						LogHelper.Instance.Log("MDVProduct.LoadTitles - ProductGroupId {0} has a product id {1} that does not have a disc number.", _productGroup.ProductGroupId, id);
					}
					else if (titleProduct.DiscNumber.Value == 1)
					{
						_primaryTitle = titleProduct;
					}
				}
				else
				{
					IsValidProduct = false;
					LogHelper.Instance.Log("MDVProduct.LoadTitles - ProductGroupId {0} has a product id {1} that does not exist.", _productGroup.ProductGroupId, id);
				}
			});
			// With no disc 1, every forwarding property falls back to its default, so the product
			// is marked invalid here.
			if (_primaryTitle == null)
			{
				LogHelper.Instance.Log("MDVProduct.LoadTitles - ProductGroupId {0} does not have a primary disc (disc 1)", _productGroup.ProductGroupId);
				IsValidProduct = false;
			}
		}
	}
}
