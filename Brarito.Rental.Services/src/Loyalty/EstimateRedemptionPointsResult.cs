/*
 * Result holder for a redemption-points estimate, carrying a success flag, per-product estimates
 * and an error message.
 */
using Brarito.Rental.Model.Loyalty;
using System.Collections.Generic;

namespace Brarito.Rental.Services.Loyalty
{
    public class EstimateRedemptionPointsResult : IEstimateRedemptionPointsResult
    {
        public bool Success { get; set; }
        public List<IProductEstimatedRedemptionPoints> ProductEstimatedRedemptionPointsList { get; set; }
        public string ErrorMessage { get; set; }
    }
}
