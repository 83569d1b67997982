/*
 * Posts ad analytics summaries to the ad server. Every method sends a POST to the same base URL,
 * KioskClientAds.AdServerUrl, with the same headers, and they differ only in the relative route
 * and the summary type. The timeout, API key and auth header all come from the KioskClientAds
 * configuration section.
 */
using KioskClientService.API.App;
using KioskClientService.API.Services.Analytics.KioskDataService;
using KioskClientService.API.Services.Configuration;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.Analytics.Vistar
{
    public class AdServerAnalyticsClient : IAdServerAnalyticsClient
    {
        private readonly IHttpService _httpService;
        private readonly IOptionsSnapshotKioskConfiguration _kioskConfiguration;
        /// <summary>
        /// The empty list is replaced in the constructor by the headers built from the ads
        /// configuration.
        /// </summary>
        private readonly List<Header> _requestHeaders = new List<Header>();

        public AdServerAnalyticsClient(
            IStoreService store,
            IHttpService httpService,
            IOptionsSnapshotKioskConfiguration optionsSnapshotKioskConfiguration)
        {
            _httpService = httpService;
            _kioskConfiguration = optionsSnapshotKioskConfiguration;
            // A configured timeout of 0 leaves the HTTP service's own timeout unchanged.
            if (_kioskConfiguration.KioskClientAds.AdServerTimeout != 0)
            {
                _httpService.Timeout = _kioskConfiguration.KioskClientAds.AdServerTimeout;
            }

            // Built once from the ad-server key and auth header, with the store's kiosk id, which
            // is null when store is null.
            _requestHeaders = new KioskCloudClientConfiguration
            {
                APIKey = _kioskConfiguration.KioskClientAds.AdServerAPIKey,
                AuthHeader = _kioskConfiguration.KioskClientAds.AdServerAuthHeader
            }.GetKioskCloudHeaders(kioskId: store?.KioskId);
        }

        /// <summary>
        /// Sends the get-ad summary to "api/analytics/get_ad".
        /// </summary>
        public async Task<APIResponse<AnalyticsResponse>> PostGetAdAnalytics(Summaries.VistarGetAdSummary request)
        {
            var url = _kioskConfiguration.KioskClientAds.AdServerUrl;
            var relativeUri = "api/analytics/get_ad";

            return await _httpService.SendRequest<AnalyticsResponse>(url, relativeUri, request, HttpMethod.Post, _requestHeaders);
        }

        /// <summary>
        /// Sends the proof-of-play summary to "api/analytics/proof_of_play".
        /// </summary>
        public async Task<APIResponse<AnalyticsResponse>> PostProofOfPlayAnalytics(Summaries.VistarProofOfPlaySummary request)
        {
            var url = _kioskConfiguration.KioskClientAds.AdServerUrl;
            var relativeUri = "api/analytics/proof_of_play";

            return await _httpService.SendRequest<AnalyticsResponse>(url, relativeUri, request, HttpMethod.Post, _requestHeaders);
        }

        /// <summary>
        /// Sends the expiration summary to "api/analytics/expire".
        /// </summary>
        public async Task<APIResponse<AnalyticsResponse>> PostExpireAnalytics(Summaries.VistarExpireSummary request)
        {
            var url = _kioskConfiguration.KioskClientAds.AdServerUrl;
            var relativeUri = "api/analytics/expire";

            return await _httpService.SendRequest<AnalyticsResponse>(url, relativeUri, request, HttpMethod.Post, _requestHeaders);
        }

        /// <summary>
        /// Sends the cache summary to "api/analytics/cache".
        /// </summary>
        public async Task<APIResponse<AnalyticsResponse>> PostCacheAnalytics(Summaries.VistarCacheSummary request)
        {
            var url = _kioskConfiguration.KioskClientAds.AdServerUrl;
            var relativeUri = "api/analytics/cache";

            return await _httpService.SendRequest<AnalyticsResponse>(url, relativeUri, request, HttpMethod.Post, _requestHeaders);
        }

        /// <summary>
        /// Sends the get-asset summary to "api/analytics/get_asset".
        /// </summary>
        public async Task<APIResponse<AnalyticsResponse>> PostGetAssetAnalytics(Summaries.VistarGetAssetSummary request)
        {
            var url = _kioskConfiguration.KioskClientAds.AdServerUrl;
            var relativeUri = "api/analytics/get_asset";

            return await _httpService.SendRequest<AnalyticsResponse>(url, relativeUri, request, HttpMethod.Post, _requestHeaders);
        }

        /// <summary>
        /// Sends the download summary to "api/analytics/download_asset".
        /// </summary>
        public async Task<APIResponse<AnalyticsResponse>> PostDownloadAssetAnalytics(Summaries.VistarDownloadAssetSummary request)
        {
            var url = _kioskConfiguration.KioskClientAds.AdServerUrl;
            var relativeUri = "api/analytics/download_asset";

            return await _httpService.SendRequest<AnalyticsResponse>(url, relativeUri, request, HttpMethod.Post, _requestHeaders);
        }

        /// <summary>
        /// Sends the get-ad timeout summary to "api/analytics/get_ad_timeout_event"; the base URL
        /// is read on each call, as in the other methods.
        /// </summary>
        public async Task<APIResponse<AnalyticsResponse>> PostGetAdTimeoutEventAnalytics(Summaries.GetAdTimeoutEventSummary request)
        {
            var url = _kioskConfiguration.KioskClientAds.AdServerUrl;
            var relativeUri = "api/analytics/get_ad_timeout_event";

            return await _httpService.SendRequest<AnalyticsResponse>(url, relativeUri, request, HttpMethod.Post, _requestHeaders);
        }
    }
}
