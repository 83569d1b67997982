/*
 * Declares a client call that fetches kiosk product ids wrapped in APIResponse.
 */
using KioskClientService.API.App;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.KioskEngineApi
{
    public interface IKioskEngineApiProfileDataClient
    {
        Task<APIResponse<GetKioskProductIdsResponse>> GetKioskProductIds();
    }
}
