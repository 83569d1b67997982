/*
 * Holds one catalogue title as plain settable properties: identity, names, cast, genres, dates,
 * sell-through and digital prices, and discount restriction, with Key and Value for the
 * ILuaKeyValue interface it implements. The one computed member, IsRentable, reads only
 * DoNotRentDate against the local clock, so the same object can change from rentable to not
 * rentable without any property being set.
 */
using System;
using System.Collections.Generic;

namespace Brarito.Rental.Model.Profile
{
	/// <summary>
	/// A title of the profile catalogue, one row per product.
	/// </summary>
	public class Title : ILuaKeyValue
	{
		public string Key { get; set; }
		public string Value { get; set; }
		public long ProductId { get; set; }
		public int ProductTypeId { get; set; }
		public long? SubPlatformId { get; set; }
		public long? RatingId { get; set; }
		public ProductGroup ProductGroup { get; set; }
		public string LongName { get; set; }
		public string SortName { get; set; }
		public string Description { get; set; }
		public string ImageFile { get; set; }
		public string Studio { get; set; }
		public string RunningTime { get; set; }
		public String NumberOfPlayersText { get; set; }
		public List<string> Starring { get; set; }
		public List<string> Directors { get; set; }
		public List<long> Genres { get; set; }
		public int? DiscNumber { get; set; }
		public bool ClosedCaptioned { get; set; }
		public decimal BoxOfficeGross { get; set; }
		public DateTime? ReleaseDate { get; set; }
		public DateTime? NationalStreetDate { get; set; }
		public DateTime? MerchandiseDate { get; set; }
		public DateTime? SortDate { get; set; }
		public int ComingSoonDays { get; set; }
		/// <summary>
		/// Null means no rental cutoff; a date at or before DateTime.Now makes IsRentable false, so
		/// a cutoff of yesterday gives false, and one of tomorrow gives true until that moment
		/// passes.
		/// </summary>
		public DateTime? DoNotRentDate { get; set; }
		public bool SellThru { get; set; }
		public bool SellThruNew { get; set; }
		public DateTime? SellThruDate { get; set; }
		public decimal? SellThruPrice { get; set; }
		public decimal? DigitalHDRentPrice { get; set; }
		public decimal? DigitalSDRentPrice { get; set; }
		public DateTime? BraritoPlusEligibleDate { get; set; }
		public DiscountRestriction DiscountRestriction { get; set; }

		/// <summary>
		/// Rentable until its do-not-rent date (as a title product's DoNotRent).
		/// </summary>
		public bool IsRentable => !(DoNotRentDate.HasValue && DoNotRentDate.Value <= DateTime.Now);
	}
}
