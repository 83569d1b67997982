namespace Brarito.Rental.Model.ShoppingCart
{
	/// <summary>
	/// What a cart item is for. Rental, Purchase and PURCHASE are other names the callers use for
	/// Rent and Buy.
	/// </summary>
	public enum RentalShoppingCartItemAction
	{
		Normal,
		Rent,
		Buy,
		New,
		Add,
		Update,
		Remove,
		Unit,
		Rental = Rent,
		Purchase = Buy,
		PURCHASE = Buy
	}
}
