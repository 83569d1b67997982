/*
 * Calls to an ad server: fetch one ad, fetch several, or fetch ads to cache for given locations.
 * It also reports proof of play and expires an ad by its id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using KioskClientService.API.Ads;
using KioskClientService.API.App;

namespace KioskClientService.API.Services.Ads.AdServer
{
    /// <summary>
    /// Sends and receives data to the Ad server API
    /// </summary>
    public interface IAdServerClient
    {
        Task<APIResponse<AdResponse>> GetAd(AdLocation location);

        Task<APIResponse<AdsResponse>> GetAds(List<AdLocation> locations);

        Task<APIResponse<AdsResponse>> CacheAds(List<AdLocation> locations);

        Task<APIResponse<object>> PostProofOfPlay(ProofOfPlayRequest proofOfPlay);

        Task<APIResponse<object>> PostExpire(string id);
    }
}
