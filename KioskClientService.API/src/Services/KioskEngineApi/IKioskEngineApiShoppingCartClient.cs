/*
 * Declares two ways to get loyalty test shopping cart items: the full response wrapped in
 * APIResponse, or only the list of items.
 */
using KioskClientService.API.App;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.KioskEngineApi
{
    public interface IKioskEngineApiShoppingCartClient
    {
        Task<APIResponse<GetLoyaltyTestShoppingCartItemsResponse>> GetLoyaltyTestShoppingCartItemsResponse();
        Task<List<LoyaltyTestShoppingCartItem>> GetLoyaltyTestShoppingCartItems();
    }
}
