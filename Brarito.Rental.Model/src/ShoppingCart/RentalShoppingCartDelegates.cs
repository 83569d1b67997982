/*
 * Handler shapes for cart events; each handler receives the cart concerned.
 */
namespace Brarito.Rental.Model.ShoppingCart
{
	public delegate void RentalShoppingCartChanged(IRentalShoppingCart rentalShoppingCart);

	public delegate void RentalShoppingCartAdded(IRentalShoppingCart rentalShoppingCart);
}
