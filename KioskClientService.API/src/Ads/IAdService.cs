using System.Collections.Generic;
using System.Threading.Tasks;
using KioskClientService.API.App;
using KioskClientService.API.Services.Ads;

namespace KioskClientService.API.Ads
{
    /// <summary>
    /// Repositioning advertising based upon latest Campaign document.
    /// </summary>
    public interface IAdService
    {
        /// <summary>
        /// Application-level lifecycle; see StartSession for the per-session counterpart.
        /// </summary>
        Task<ApplicationResponse> StartApplication();

        Task<ApplicationResponse> EndApplication();
        
        /// <summary>
        /// Synchronous, unlike the application calls.
        /// </summary>
        SessionResponse StartSession();

        SessionResponse EndSession();

        /// <summary>
        /// Fetches one ad for the location in the request.
        /// </summary>
        Task<GetAdResponse> GetAd(GetAdRequest request);

        /// <summary>
        /// Get Ads to be cached or pre loaded.
        /// </summary>
        /// <returns></returns>
        Task<GetAdsResponse> GetAds(List<AdLocation> locations, bool isPreload = false);

        /// <summary>
        /// Resolves the locations from a view name instead of an explicit list.
        /// </summary>
        Task<GetAdsResponse> GetAds(string viewName, bool isPreload = false);

        /// <summary>
        /// Virtual version of PoP. Does nothing if real PoP is enabled.
        /// This validates the PoP payload and checks to see if the campaignId has expired.
        /// If the campaign has expired, the action is ignored succeeding silently.
        /// </summary>
        /// <param name="advertisementId"></param>
        /// <param name="proofOfPlayRequest"></param>
        /// <returns></returns>
        Task<ProofOfPlayResponse> PostProofOfPlay(string advertisementId, ProofOfPlayRequest proofOfPlayRequest);

        /// <summary>
        /// Virtual version of Expire. Does nothing if real Expire is enabled.
        /// This checks to see if the campaignId has expired. If the campaign
        /// has expired, the action is ignored succeeding silently.
        /// </summary>
        /// <param name="advertisementId"></param>
        /// <returns></returns>
        Task<ExpireResponse> Expire(string advertisementId);

        /// <summary>
        /// Refreshes cached ad content.
        /// </summary>
        Task<CacheResponse> Cache();
    }
}
