/*
 * Response types for loyalty test cart items: the envelope and the per-product item it carries.
 */
using System.Collections.Generic;

namespace KioskClientService.API.Services.KioskEngineApi
{
	public class GetLoyaltyTestShoppingCartItemsResponse : ApiServiceBaseResponse<List<LoyaltyTestShoppingCartItem>>
	{
	}

	public class LoyaltyTestShoppingCartItem
	{
		public long ProductId { get; set; }
		public string Name { get; set; }
		public bool HasPromo { get; set; }
		public bool IsBraritoIsBraritoPlusFreeOneNightRental { get; set; }
	}
}
