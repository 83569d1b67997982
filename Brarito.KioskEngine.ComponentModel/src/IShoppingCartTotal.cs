/*
 * Exposes the cart's totals as read-only decimals, covering rates, subtotals, tax and the grand
 * total.
 */
namespace Brarito.KioskEngine.ComponentModel
{
    public interface IShoppingCartTotal
    {
        decimal TaxRate { get; }
        decimal SubTotal { get; }
        decimal TaxAmount { get; }
        decimal GrandTotal { get; }
        decimal DiscountedSubtotal { get; }
    }
}
