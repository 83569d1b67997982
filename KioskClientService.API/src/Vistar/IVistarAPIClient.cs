/*
 * Asynchronous Vistar calls, each returning an APIResponse: assets and ads are requested by kiosk
 * id and a list of display areas, while proof-of-play and expiration take request objects.
 */
using KioskClientService.API.App;
using System.Threading.Tasks;

namespace KioskClientService.API.Vistar
{
    public interface IVistarAPIClient
    {
        Task<APIResponse<VistarGetAssetsResponse>> GetAssets(long kioskId, System.Collections.Generic.List<VistarDisplayArea> displayArea);
        Task<APIResponse<VistarGetAdResponse>> GetAd(long kioskId, System.Collections.Generic.List<VistarDisplayArea> displayArea);
        Task<APIResponse<VistarProofOfPlayResponse>> GetProofOfPlay(VistarProofOfPlayRequest request);
        Task<APIResponse<VistarExpirationResponse>> GetExpiration(VistarExpirationRequest request);
    }
}
