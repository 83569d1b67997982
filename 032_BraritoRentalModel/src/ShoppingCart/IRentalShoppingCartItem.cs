namespace Brarito.Rental.Model.ShoppingCart
{
	/// <summary>
	/// The name the cart's promotion code casts its title items to before handing them to a
	/// promotion item; the cart's title items implement it.
	/// </summary>
	public interface IRentalShoppingCartItem : IRentalShoppingCartTitleItem
	{
	}
}
