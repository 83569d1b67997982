/*
 * Holds an email address and a list of opt-in items that callers change by product id.
 */
using System.Collections.Generic;
using Brarito.Rental.Model.Personalization;

namespace Brarito.Rental.Model.ShoppingCart
{
	public interface IComingSoonOptinInfo
	{
		string EmailAddress { get; set; }
		List<IOptInItem> OptInItems { get; }
		void AddProduct(long productId);
		void RemoveProduct(long productId);
	}
}
