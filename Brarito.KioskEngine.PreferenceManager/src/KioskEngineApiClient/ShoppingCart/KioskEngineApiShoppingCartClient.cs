/*
 * Fetches loyalty test shopping cart items from the kiosk engine API. A raw GET call returns the
 * full response, and a convenience wrapper unwraps its content into a list.
 */
namespace Brarito.KioskEngine.PreferenceManager.KioskEngineApiClient.ShoppingCart
{
  using System.Collections.Generic;
  using System.Net;
  using Brarito.Core;
  using Brarito.Rental.Model.Loyalty;
  using Brarito.Rental.Services.App;

  public class KioskEngineApiShoppingCartClient : KioskEngineApiBaseClient
  {
    public static async System.Threading.Tasks.Task<APIResponse<GetLoyaltyTestShoppingCartItemsResponse>> GetLoyaltyTestShoppingCartItemsResponse()
    {
      var httpService = ServiceLocator.Instance.GetService<IHttpService>();
      var message = httpService.GenerateRequest(KioskEngineApiBaseUrl, $"{_apiPath}/loyaltytestshoppingcartitems", null, System.Net.Http.HttpMethod.Get, null);
      return await httpService.SendRequestAsync<GetLoyaltyTestShoppingCartItemsResponse>(message);
    }

    public static async System.Threading.Tasks.Task<List<LoyaltyTestShoppingCartItem>> GetLoyaltyTestShoppingCartItems()
    {
      var result = new List<LoyaltyTestShoppingCartItem>();
      var response = await GetLoyaltyTestShoppingCartItemsResponse();
      // Only status 200 takes the content. Any other status, including other 2xx codes, leaves the
      // empty list, while a 200 with null content returns null.
      if (response.StatusCode == HttpStatusCode.OK)
      {
        result = response.Response.Content;
      }
      return result;
    }

    private static string _apiPath = "api/shoppingcart";
  }
}
