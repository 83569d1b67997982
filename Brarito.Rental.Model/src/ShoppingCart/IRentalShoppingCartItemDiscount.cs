/*
 * A discount on a cart line, given as a code and an amount.
 */
namespace Brarito.Rental.Model.ShoppingCart
{
	public interface IRentalShoppingCartItemDiscount
	{
		string DiscountCode { get; set; }
		decimal DiscountAmount { get; set; }
	}
}
