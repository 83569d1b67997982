/*
 * Front for kiosk pricing: records by product or by family and type, store tax rates and the empty
 * case price, plus an event for price set changes.
 */
using System.Collections.Generic;
using Brarito.Rental.Model.KioskProduct;

namespace Brarito.Rental.Model.Pricing
{
	public delegate void PricingSetChange();

	/// <summary>
	/// Prices of products and of families and formats, with the tax rates of the store.
	/// </summary>
	public interface IPricingService
	{
		/// <summary>
		/// PricingSetChange handlers take no arguments, so they must read the new prices back
		/// through this service.
		/// </summary>
		event PricingSetChange OnPricingSetChange;
		void ClearOnPricingSetChange();
		void Reload();
		void UpdatePricingInstance();
		IPricingRecord GetActiveProductTypePricingRecord(TitleFamily titleFamily, TitleType titleType);
		IPricingRecord GetProductTypePricingRecord(TitleFamily titleFamily, TitleType titleType, bool useAdjustedPrices);
		IPricingRecord GetOneDayProductPricingRecord(long productId);
		/// <summary>
		/// Returns IList here, where IKioskPricingService returns List for the same lookup.
		/// </summary>
		IList<IPricingRecord> GetProductPricingRecords(long productId);
		IPricingRecord GetPurchasePricing(ITitleProduct titleProduct);
		decimal GetEmptyCasePrice();
		decimal GetRentalTaxRate();
		decimal GetPurchaseTaxRate();
		decimal GetDigitalPurchaseTaxRate();
	}
}
