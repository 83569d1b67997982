/*
 * Pairs one product id with its estimated accrual points record.
 */
namespace Brarito.Rental.Model.Loyalty
{
	public interface IProductEstimatedPointsAccrued
	{
		long ProductId { get; set; }
		ILoyaltyPointsRecord LoyaltyPointsRecord { get; set; }
	}
}
