namespace Brarito.Rental.Model.ShoppingCart
{
	/// <summary>
	/// Where an item stands in the order the cart applies prices and promotions.
	/// </summary>
	public enum RentalShoppingCartItemSequence
	{
		Zero,
		Normal,
		MovieFirst,
		Promotional
	}
}
