/*
 * A cart line for a subscription product, carrying a temporary password string as well.
 */
using Brarito.Rental.Model.KioskProduct;

namespace Brarito.Rental.Model.ShoppingCart
{
	public interface IRentalShoppingCartSubscriptionItem : IBaseRentalShoppingCartItem
	{
		ISubscriptionProduct SubscriptionProduct { get; set; }
		string TempPassword { get; set; }
	}
}
