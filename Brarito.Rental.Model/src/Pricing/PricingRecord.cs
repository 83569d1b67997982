/*
 * One price entry for a product or for a title family and type. Equality covers every field, so
 * price sets can be compared record by record. Clone makes a shallow copy, and because every
 * property is a value type or a nullable value type, the copy shares nothing with the source.
 */
using Brarito.Rental.Model.KioskProduct;

namespace Brarito.Rental.Model.Pricing
{
	public class PricingRecord : IPricingRecord
	{
		public TitleFamily TitleFamily { get; set; }
		public TitleType TitleType { get; set; }
		public long ProductPricingId { get; set; }
		public int? PriceSetId { get; set; }
		public int? InitialDays { get; set; }
		public decimal InitialNight { get; set; }
		public decimal ExtraNight { get; set; }
		public decimal? DefaultInitialNightPrice { get; set; }
		public decimal? DefaultExtraNightPrice { get; set; }
		public int NonReturnDays { get; set; }
		public decimal NonReturn { get; set; }
		public decimal ExpirationPrice { get; set; }
		public decimal PromoValue { get; set; }
		public decimal Purchase { get; set; }
		public bool IsDeal { get; set; }
		public bool IsMultiNightPrice { get; set; }

		public IPricingRecord Clone()
		{
			return (IPricingRecord)MemberwiseClone();
		}

		/// <summary>
		/// Compares all sixteen properties. An object that is not a PricingRecord, null included,
		/// is never equal. Two nullable fields that are both null count as equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			return obj is PricingRecord other
				&& TitleFamily == other.TitleFamily && TitleType == other.TitleType
				&& ProductPricingId == other.ProductPricingId && PriceSetId == other.PriceSetId
				&& InitialDays == other.InitialDays && InitialNight == other.InitialNight
				&& ExtraNight == other.ExtraNight && DefaultInitialNightPrice == other.DefaultInitialNightPrice
				&& DefaultExtraNightPrice == other.DefaultExtraNightPrice && NonReturnDays == other.NonReturnDays
				&& NonReturn == other.NonReturn && ExpirationPrice == other.ExpirationPrice
				&& PromoValue == other.PromoValue && Purchase == other.Purchase
				&& IsDeal == other.IsDeal && IsMultiNightPrice == other.IsMultiNightPrice;
		}

		/// <summary>
		/// Hashes only the family, the type and the initial night price, and Equals compares all
		/// three, so equal records hash alike. For example, family 2 and type 3 give 2 ^ (3
		/// &lt;&lt; 8) = 2 ^ 768 = 770 before the price hash is mixed in.
		/// </summary>
		public override int GetHashCode()
		{
			return (int)TitleFamily ^ ((int)TitleType << 8) ^ InitialNight.GetHashCode();
		}
	}
}
