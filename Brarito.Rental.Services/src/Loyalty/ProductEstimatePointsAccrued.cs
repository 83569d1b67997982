/*
 * Data holder pairing a product id with its estimated points-earned record, filled by
 * LoyaltyService.
 */
using Brarito.Rental.Model.Loyalty;

namespace Brarito.Rental.Services.Loyalty
{
    public class ProductEstimatePointsAccrued : IProductEstimatedPointsAccrued
    {
        public long ProductId { get; set; }
        public ILoyaltyPointsRecord LoyaltyPointsRecord { get; set; }
    }
}
