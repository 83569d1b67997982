/*
 * Pairs one rental cart item with its promotion amount.
 */
using Brarito.Rental.Model.ShoppingCart;

namespace Brarito.Rental.Model
{
	public interface IPromotionItem
	{
		IRentalShoppingCartTitleItem RentalShoppingCartItem { get; set; }
		decimal PromotionAmount { get; set; }
	}
}
