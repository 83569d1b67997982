/*
 * Records analytics for service lifecycle events and for ad server calls: get ad, proof of play,
 * expire, cache, asset download and get-ad timeouts. Each ad method takes the request and the
 * response it reports on. Service events can also be saved, loaded and purged, and old analytics
 * purged by age.
 */
using System;
using System.Threading.Tasks;
using KioskClientService.API.Ads;
using KioskClientService.API.App;
using KioskClientService.API.Services.Analytics;
using KioskClientService.API.Services.Analytics.KioskDataService;
using KioskClientService.API.Services.Analytics.Vistar.Request;
using KioskClientService.API.Services.Ads;
using KioskClientService.API.Vistar;

namespace KioskClientService.API.Models
{
    public interface IAnalyticsService
    {
        /// <summary>
        /// eventTime is optional; passing null leaves the time to the implementation.
        /// </summary>
        Task ServiceEvent(KioskClientEvent eventType, DateTime? eventTime = null);
        Task VistarGetAd(AdLocation location, APIResponse<VistarGetAdResponse> response);

        Task VistarProofOfPlay(
            ProofOfPlayRequest request, 
            ProofOfPlayResponse response,
            CachedAdvertisement ad = null);

        /// <summary>
        /// Unlike proof of play, the ad is a required argument here, along with which side caused
        /// the expiry.
        /// </summary>
        Task VistarExpire(
            VistarExpirationRequest request, 
            ExpireResponse response,
            CachedAdvertisement ad,
            AdExpirationSource adExpirationSource);

        Task VistarCache(GetAssetsRequest request, CacheResponse result);

        Task DownloadAsset(APIResponse<byte[]> response);

        Task GetAdTimeoutEvent(GetAdTimeoutEvent timeoutEvent);

        void PurgeOldAnalytics(TimeSpan age);

        void PurgeServiceEvents();

        void SaveServiceEvent(ServiceEvent serviceEvent);

        /// <summary>
        /// Looks up a saved event by its kind.
        /// </summary>
        ServiceEvent LoadServiceEvent(KioskClientEvent eventType);
    }
}
