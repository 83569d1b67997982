/*
 * Client for the engine API's shopping-cart endpoints, built on the shared IHttpService and the
 * inherited base URL. One method returns the raw APIResponse, and the other reduces it to a plain
 * list of loyalty test cart items.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using KioskClientService.API.App;

namespace KioskClientService.API.Services.KioskEngineApi
{
	public class KioskEngineApiShoppingCartClient : KioskEngineApiBaseClient, IKioskEngineApiShoppingCartClient
	{
		private static string _apiPath = "api/shoppingcart";

		private readonly IHttpService _httpService;

		public KioskEngineApiShoppingCartClient(IHttpService httpService)
		{
			_httpService = httpService;
		}

		public async Task<APIResponse<GetLoyaltyTestShoppingCartItemsResponse>> GetLoyaltyTestShoppingCartItemsResponse()
		{
			// Sends a GET to the base URL plus "api/shoppingcart/loyaltytestshoppingcartitems"
			// with no body.
			return await _httpService.SendRequest<GetLoyaltyTestShoppingCartItemsResponse>(KioskEngineApiBaseUrl, $"{_apiPath}/loyaltytestshoppingcartitems", null, HttpMethod.Get, null, true);
		}

		public async Task<List<LoyaltyTestShoppingCartItem>> GetLoyaltyTestShoppingCartItems()
		{
			var result = new List<LoyaltyTestShoppingCartItem>();

			var apiResponse = await GetLoyaltyTestShoppingCartItemsResponse();
			// Only an exact 200 counts as success, so a 204 or any error returns the empty list;
			// on 200 the Content is returned as is and can be null.
			if (apiResponse.StatusCode == HttpStatusCode.OK)
			{
				result = apiResponse.Response.Content;
			}

			return result;
		}
	}
}
