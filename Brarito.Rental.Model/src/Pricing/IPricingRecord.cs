/*
 * Prices of one family and format, or of one product, with rental, extra-night, non-return and
 * purchase amounts. Every member is settable, and Clone yields a record of the same shape.
 */
using Brarito.Rental.Model.KioskProduct;

namespace Brarito.Rental.Model.Pricing
{
	/// <summary>
	/// Rental and purchase prices of a family and format, or of one product.
	/// </summary>
	public interface IPricingRecord
	{
		TitleFamily TitleFamily { get; set; }
		TitleType TitleType { get; set; }
		long ProductPricingId { get; set; }
		int? PriceSetId { get; set; }
		int? InitialDays { get; set; }
		decimal InitialNight { get; set; }
		decimal ExtraNight { get; set; }
		/// <summary>
		/// Nullable, unlike InitialNight and ExtraNight, so a record may carry no default price.
		/// </summary>
		decimal? DefaultInitialNightPrice { get; set; }
		decimal? DefaultExtraNightPrice { get; set; }
		int NonReturnDays { get; set; }
		decimal NonReturn { get; set; }
		decimal ExpirationPrice { get; set; }
		decimal PromoValue { get; set; }
		decimal Purchase { get; set; }
		bool IsDeal { get; set; }
		bool IsMultiNightPrice { get; set; }
		IPricingRecord Clone();
	}
}
