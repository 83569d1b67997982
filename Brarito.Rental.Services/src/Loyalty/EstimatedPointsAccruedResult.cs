/*
 * Result holder for an accrued-points estimate, carrying a success flag, per-product estimates and
 * an error message.
 */
using Brarito.Rental.Model.Loyalty;
using System.Collections.Generic;

namespace Brarito.Rental.Services.Loyalty
{
    public class EstimatedPointsAccruedResult : IEstimatePointsAccruedResult
    {
        public bool Success { get; set; }
        public List<IProductEstimatedPointsAccrued> ProductEstimatedPointsAccruedList { get; set; }
        public string ErrorMessage { get; set; }
    }
}
