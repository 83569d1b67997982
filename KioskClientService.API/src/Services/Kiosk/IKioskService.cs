/*
 * Declares a nearby-kiosk lookup that uses request and response types from ProxyApi.
 */
using KioskClientService.API.Services.ProxyApi;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.Kiosk
{
    public interface IKioskService
    {
        Task<NearbyKiosksResponse> GetNearbyKiosks(NearbyKiosksRequest request);
    }
}
