/*
 * Holds the four per-category pending tallies that GetPendingCounts fills, each starting at zero;
 * TotalCount recomputes their sum on every read.
 */
namespace Brarito.Rental.Services.Controllers
{
    public class QueuedPendingCounts
    {
        public int MovieRentalCount { get; set; }
        public int MoviePurchaseCount { get; set; }
        public int GameRentalCount { get; set; }
        public int GamePurchaseCount { get; set; }

        public int TotalCount
        {
            get
            {
                return MovieRentalCount + MoviePurchaseCount + GameRentalCount + GamePurchaseCount;
            }
        }
    }
}
