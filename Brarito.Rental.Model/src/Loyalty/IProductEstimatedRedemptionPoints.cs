/*
 * Pairs one product id with its estimated redemption points record.
 */
namespace Brarito.Rental.Model.Loyalty
{
	public interface IProductEstimatedRedemptionPoints
	{
		long ProductId { get; set; }
		ILoyaltyPointsRecord LoyaltyPointsRecord { get; set; }
	}
}
