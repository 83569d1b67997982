namespace Brarito.Rental.Model.ShoppingCart
{
	/// <summary>
	/// What a cart item is for. Rental, Purchase and PURCHASE are other names the callers use for
	/// Rent and Buy; Add and Remove are the names a promotion's action (add to cart, remove from the
	/// kiosk) gives them: an added line is rented and priced as a rental, a removed one bought.
	/// </summary>
	public enum RentalShoppingCartItemAction
	{
		Normal,
		Rent,
		Buy,
		New,
		Update,
		Unit,
		Rental = Rent,
		Add = Rent,
		Remove = Buy,
		Purchase = Buy,
		PURCHASE = Buy
	}
}
