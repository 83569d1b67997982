namespace Brarito.Rental.Model
{
    /// <summary>
    /// How many discs of a title the kiosk is to receive by rebalance.
    /// </summary>
    public class RebalancesInModel
    {
        public long TitleId { get; set; }

        public int Quantity { get; set; }
    }
}
