using Brarito.Rental.Model;
using Brarito.Rental.Model.ShoppingCart;

namespace Brarito.Rental.Services.Promotion
{
    /// <summary>
    /// Pairs a cart item with the amount a promotion takes off it.
    /// </summary>
    public class PromotionItem : IPromotionItem
    {
        public IRentalShoppingCartTitleItem RentalShoppingCartItem { get; set; }
        public decimal PromotionAmount { get; set; }
    }
}
