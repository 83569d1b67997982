/*
 * Pairs a discount code string with a decimal discount amount and holds no logic.
 */
using Brarito.Rental.Model.ShoppingCart;

namespace Brarito.Rental.Services.ShoppingCart
{
    public class RentalShoppingCartItemDiscount : IRentalShoppingCartItemDiscount
    {
        public string DiscountCode { get; set; }
        public decimal DiscountAmount { get; set; }
    }
}
