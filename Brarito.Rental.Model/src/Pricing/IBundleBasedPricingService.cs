using Brarito.Rental.Model.KioskProduct;

namespace Brarito.Rental.Model.Pricing
{
	/// <summary>
	/// Prices from the built-in price set.
	/// </summary>
	public interface IBundleBasedPricingService
	{
		/// <summary>
		/// Reloads the price set; true when a loaded set existed and differs.
		/// </summary>
		bool Reload();
		IPricingRecord GetProductPricingRecord(long productId);
		IPricingRecord GetProductTypePricingRecord(TitleFamily titleFamily, TitleType titleType, bool useAdjustedPrices);
	}
}
