/*
 * Data holder pairing a product id with its estimated points-to-redeem record, filled by
 * LoyaltyService.
 */
using Brarito.Rental.Model.Loyalty;

namespace Brarito.Rental.Services.Loyalty
{
    public class ProductEstimatedRedemptionPoints : IProductEstimatedRedemptionPoints
    {
        public long ProductId { get; set; }
        public ILoyaltyPointsRecord LoyaltyPointsRecord { get; set; }
    }
}
