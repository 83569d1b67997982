/*
 * Read-side contract for one title in one format at this kiosk. Identity and format come from
 * ProductId, ProductTypeId, TitleType and TitleFamily. Catalogue text, people, genre and
 * collection ids, dates, box-office figures, availability flags, pricing records and barcodes
 * follow. Of its own members, only TivoQueryId, the two sort-order fields and IsValidProduct are
 * settable through it.
 */
using System;
using System.Collections.Generic;
using Brarito.Rental.Model.Cache;
using Brarito.Rental.Model.Pricing;
using Brarito.Rental.Model.Profile;

namespace Brarito.Rental.Model.KioskProduct
{
	/// <summary>
	/// One title in one format, with its stock at this kiosk and its prices.
	/// </summary>
	public interface ITitleProduct : IKioskProduct
	{
		long ProductId { get; }
		int ProductTypeId { get; }
		TitleType TitleType { get; }
		TitleFamily TitleFamily { get; }
		long? SubPlatformId { get; }
		long TitleRollupProductGroupId { get; }
		string LongName { get; }
		string SortName { get; }
		string SortAlpha { get; }
		string Description { get; }
		string ProductDescription { get; }
		string ImageFile { get; }
		string Studio { get; }
		string RunningTime { get; }
		String NumberOfPlayersText { get; }
		string ProductWebPageUrl { get; }
		string TivoQueryId { get; set; }
		List<string> Starring { get; }
		List<string> Directors { get; }
		/// <summary>
		/// Holds genre ids as long values, not members of the Genres enum.
		/// </summary>
		List<long> Genres { get; }
		/// <summary>
		/// Ids of the collections the title is listed in.
		/// </summary>
		List<long> Collections { get; }
		List<long> RequiredAdditionalTitles { get; }
		long? RatingId { get; }
		int? DiscNumber { get; }
		bool ClosedCaptioned { get; }
		decimal BoxOfficeGross { get; }
		DateTime? ReleaseDate { get; }
		DateTime? NationalStreetDate { get; }
		/// <summary>
		/// MerchandiseDate, SortDate and SortMerchandise are non-nullable, unlike ReleaseDate and
		/// NationalStreetDate, so they always yield a DateTime.
		/// </summary>
		DateTime MerchandiseDate { get; }
		DateTime SortDate { get; }
		DateTime SortMerchandise { get; }
		decimal SortBoxOfficeGross { get; }
		int SortOrderPosition { get; set; }
		int SortOrderType { get; set; }
		bool HasNeverBeenInStockAndSortOrderPosition { get; }
		bool ComingSoon { get; }
		int ComingSoonDays { get; }
		bool DoNotRent { get; }
		DateTime? DoNotRentDate { get; }
		bool SellThru { get; }
		bool SellThruNew { get; }
		DateTime? SellThruDate { get; }
		/// <summary>
		/// SellThruPrice and DigitalRentPrice are nullable while PurchasePrice is not, so a missing
		/// sell-through price reads as null rather than zero.
		/// </summary>
		decimal? SellThruPrice { get; }
		decimal? DigitalRentPrice { get; }
		decimal PurchasePrice { get; }
		IPricingRecord PurchasePriceRecord { get; }
		IList<IPricingRecord> RentalPriceRecords { get; }
		bool HasDeal { get; }
		bool HasMultiNightPrice { get; }
		DiscountRestriction DiscountRestriction { get; }
		DateTime? BraritoPlusEligibleDate { get; }
		bool IsBraritoPlusEligible { get; }
		Dictionary<string, BarcodeProduct> BarCodeProducts { get; }
		bool InStock { get; }
		bool HasBeenInStock { get; }
		bool ShowOutOfStock { get; }
		bool IsAvailable { get; }
		bool IsEmptyCase { get; }
		bool IsGame { get; }
		bool IsMovie { get; }
		bool IsRentable { get; }
		bool IsSellable { get; }
		/// <summary>
		/// These combined availability flags also appear on ITitleRollupProduct.
		/// </summary>
		bool IsRentableAndInStock { get; }
		bool IsSellableAndInStock { get; }
		bool IsValidProduct { get; set; }
	}
}
