using System.Collections.Generic;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.Rental.Model.Loyalty
{
	/// <summary>
	/// The engine API's answer to a request for the loyalty test cart items.
	/// </summary>
	public class GetLoyaltyTestShoppingCartItemsResponse : ApiServiceBaseResponse<List<LoyaltyTestShoppingCartItem>>
	{
	}
}
