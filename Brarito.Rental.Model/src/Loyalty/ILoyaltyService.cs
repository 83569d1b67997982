/*
 * Estimates the loyalty points a cart earns or needs for redemption; each result comes back
 * through a callback, not a return value, so callers continue their work inside it.
 */
using System;
using Brarito.Rental.Model.ShoppingCart;

namespace Brarito.Rental.Model.Loyalty
{
	public interface ILoyaltyService
	{
		void EstimatePointsAccrued(IRentalShoppingCart rentalShoppingCart, Action<IEstimatePointsAccruedResult> estimatPointsAccuedResultCallback);
		void EstimateRedemptionPoints(IRentalShoppingCart rentalShoppingCart, Action<IEstimateRedemptionPointsResult> estimatRedemptionPointsResultCallback);
	}
}
