/*
 * The shape shared by title and subscription cart lines: sequence, action, quantity, price, a
 * read-only extended price and a tax rate.
 */
using System;

namespace Brarito.Rental.Model.ShoppingCart
{
	public interface IBaseRentalShoppingCartItem
	{
		RentalShoppingCartItemSequence Sequence { get; set; }
		RentalShoppingCartItemAction Action { get; set; }
		decimal Quantity { get; set; }
		decimal Price { get; set; }
		decimal ExtendedPrice { get; }
		decimal TaxRate { get; set; }
	}
}
