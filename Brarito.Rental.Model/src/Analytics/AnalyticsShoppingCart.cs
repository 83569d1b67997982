using System.Collections.Generic;
using System.Linq;
using Brarito.Rental.Model.ShoppingCart;

namespace Brarito.Rental.Model.Analytics
{
	/// <summary>
	/// The cart as recorded with a session: its titles and subscriptions.
	/// </summary>
	public class AnalyticsShoppingCart
	{
		public List<ProductData> Items { get; set; } = new List<ProductData>();
		public List<string> SubscriptionItems { get; set; } = new List<string>();

		/// <summary>
		/// An empty cart for a null cart.
		/// </summary>
		public static AnalyticsShoppingCart ToShoppingCart(IRentalShoppingCart rentalShoppingCart)
		{
			var analyticsShoppingCart = new AnalyticsShoppingCart();
			if (rentalShoppingCart != null)
			{
				analyticsShoppingCart.Items.AddRange(rentalShoppingCart.TitleItems.Select(ProductData.ToProductData));
				analyticsShoppingCart.SubscriptionItems.AddRange(rentalShoppingCart.SubscriptionItems.Select(x => x.SubscriptionProduct?.SubscriptionId));
			}
			return analyticsShoppingCart;
		}
	}
}
