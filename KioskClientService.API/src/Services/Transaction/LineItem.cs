/*
 * Plain price holders for a transaction: a line item's product and pricing, and cart totals.
 * Nothing here computes GrandTotal from the other amounts or checks it against them.
 */
namespace KioskClientService.API.Services.Transaction
{
    public class LineItem
    {
        public long ProductId { get; set; }
        public Pricing Pricing { get; set; }
    }

    public class Pricing
    {
        public decimal Price { get; set; }
        public decimal TaxAmount { get; set; }
    }

    public class Totals
    {
        public decimal SubTotal { get; set; }
        public decimal TaxAmount { get; set; }
        public decimal DiscountAmount { get; set; }
        public decimal GrandTotal { get; set; }
    }
}
