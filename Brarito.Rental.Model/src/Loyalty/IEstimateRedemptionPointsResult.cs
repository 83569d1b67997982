/*
 * Result passed to the redemption-estimate callback of ILoyaltyService: success flag, per-product
 * estimates and error message.
 */
using System.Collections.Generic;

namespace Brarito.Rental.Model.Loyalty
{
	public interface IEstimateRedemptionPointsResult
	{
		bool Success { get; set; }
		List<IProductEstimatedRedemptionPoints> ProductEstimatedRedemptionPointsList { get; set; }
		string ErrorMessage { get; set; }
	}
}
