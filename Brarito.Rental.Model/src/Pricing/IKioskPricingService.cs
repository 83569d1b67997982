/*
 * Looks up prices by product id, by title family and type, or for the purchase of one title
 * product; UpdatePricingInstance refreshes the data behind these lookups.
 */
using System.Collections.Generic;
using Brarito.Rental.Model.KioskProduct;

namespace Brarito.Rental.Model.Pricing
{
	/// <summary>
	/// Prices from the pricing engine data of the kiosk client service.
	/// </summary>
	public interface IKioskPricingService
	{
		bool IsPricingEngineDataAvailable { get; }
		/// <summary>
		/// force is false when callers omit it.
		/// </summary>
		void UpdatePricingInstance(bool force = false);
		IPricingRecord GetActiveProductTypePricingRecord(TitleFamily titleFamily, TitleType titleType);
		IPricingRecord GetProductTypePricingRecord(TitleFamily titleFamily, TitleType titleType);
		/// <summary>
		/// Returns the one-day record of a product, while GetProductPricingRecords returns all of
		/// its records.
		/// </summary>
		IPricingRecord GetOneDayProductPricingRecord(long productId);
		List<IPricingRecord> GetProductPricingRecords(long productId);
		IPricingRecord GetPurchasePricing(ITitleProduct titleProduct);
	}
}
