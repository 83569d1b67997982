/*
 * Declares loyalty operations. Accrual and redemption estimates for a cart return results wrapped
 * in APIResponse, while an account update returns its response unwrapped.
 */
using KioskClientService.API.App;
using KioskClientService.API.Services.ProxyApi;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.Loyalty
{
    public interface ILoyaltyService
    {
        Task<APIResponse<ServerLoyaltyResponse>> EstimateAccrualAsync(CartPayload payload);

        Task<APIResponse<ServerLoyaltyResponse>> EstimateRedemptionAsync(CartPayload payload);

        Task<UpdateAccountResponse> UpdateAccountAsync(UpdateAccountPayload payload);
    }
}
