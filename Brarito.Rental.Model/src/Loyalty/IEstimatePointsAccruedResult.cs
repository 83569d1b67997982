/*
 * Result passed to the accrual-estimate callback of ILoyaltyService: success flag, per-product
 * estimates and error message.
 */
using System.Collections.Generic;

namespace Brarito.Rental.Model.Loyalty
{
	public interface IEstimatePointsAccruedResult
	{
		bool Success { get; set; }
		List<IProductEstimatedPointsAccrued> ProductEstimatedPointsAccruedList { get; set; }
		string ErrorMessage { get; set; }
	}
}
