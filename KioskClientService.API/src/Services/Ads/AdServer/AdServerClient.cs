/*
 * Wraps calls to the ad server. Each method builds a relative path under api/ads and passes it to
 * the injected HTTP service, along with the configured ad server base URL and a shared header
 * list. The headers are built once at construction, from the ad server key, the auth header and
 * the store's kiosk id. The base URL, by contrast, is reread from configuration on every call.
 */
using KioskClientService.API.Ads;
using KioskClientService.API.App;
using KioskClientService.API.Services.Configuration;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.Ads.AdServer
{
    /// <summary>
    /// AdServerClient
    /// </summary>
    public class AdServerClient : IAdServerClient
    {
        /// <summary>
        /// Performs every request; this class only picks the base URL, path, body, HTTP method and
        /// headers.
        /// </summary>
        private readonly IHttpService _httpService;
        private readonly IOptionsSnapshotKioskConfiguration _kioskConfiguration;
        /// <summary>
        /// Built once and reused by every request, so it keeps the key, auth header and kiosk id
        /// read at construction.
        /// </summary>
        private readonly List<Header> _requestHeaders;

        /// <summary>
        /// AdServerClient
        /// </summary>
        /// <param name="httpService"></param>
        /// <param name="store"></param>
        /// <param name="optionsSnapshotKioskConfiguration"></param>
        public AdServerClient(IHttpService httpService, IStoreService store, IOptionsSnapshotKioskConfiguration optionsSnapshotKioskConfiguration)
        {
            _httpService = httpService;
            _kioskConfiguration = optionsSnapshotKioskConfiguration;
            KioskCloudClientConfiguration cloudClientConfiguration = new KioskCloudClientConfiguration
            {
                APIKey = _kioskConfiguration.KioskClientAds.AdServerAPIKey,
                AuthHeader = _kioskConfiguration.KioskClientAds.AdServerAuthHeader
            };
            // A null store gives a null kiosk id instead of an exception.
            _requestHeaders = cloudClientConfiguration.GetKioskCloudHeaders(null, store?.KioskId);
        }
        /// <summary>
        /// GetAd
        /// </summary>
        /// <param name="location"></param>
        /// <returns></returns>
        public async Task<APIResponse<AdResponse>> GetAd(AdLocation location)
        {
            // The location enum is formatted into the path as a single segment.
            return await _httpService.SendRequest<AdResponse>(_kioskConfiguration.KioskClientAds.AdServerUrl, $"api/ads/{location}", null, HttpMethod.Get, _requestHeaders, true);
        }
        /// <summary>
        /// GetAds
        /// </summary>
        /// <param name="locations"></param>
        /// <returns></returns>
        public async Task<APIResponse<AdsResponse>> GetAds(List<AdLocation> locations)
        {
            var query = locations.ToQueryString("locations");
            // The query string is appended directly after api/ads, with no separator added here.
            return await _httpService.SendRequest<AdsResponse>(_kioskConfiguration.KioskClientAds.AdServerUrl, $"api/ads{query}", null, HttpMethod.Get, _requestHeaders, true);
        }
        /// <summary>
        /// CacheAds
        /// </summary>
        /// <param name="locations"></param>
        /// <returns></returns>
        public async Task<APIResponse<AdsResponse>> CacheAds(List<AdLocation> locations)
        {
            var query = locations.ToQueryString("locations");
            // Uses the same location query as GetAds, sent to the cache path instead.
            return await _httpService.SendRequest<AdsResponse>(_kioskConfiguration.KioskClientAds.AdServerUrl, $"api/ads/cache{query}", null, HttpMethod.Get, _requestHeaders, true);
        }
        /// <summary>
        /// PostProofOfPlay
        /// </summary>
        /// <param name="proofOfPlay"></param>
        /// <returns></returns>
        public async Task<APIResponse<object>> PostProofOfPlay(ProofOfPlayRequest proofOfPlay)
        {
            // The proof-of-play object is the only request body this client sends; every other
            // call passes null.
            return await _httpService.SendRequest<object>(_kioskConfiguration.KioskClientAds.AdServerUrl, "api/ads/proofOfPlay", proofOfPlay, HttpMethod.Post, _requestHeaders, true);
        }
        /// <summary>
        /// PostExpire
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<APIResponse<object>> PostExpire(string id)
        {
            // The ad id becomes a path segment, and the POST carries no body.
            return await _httpService.SendRequest<object>(_kioskConfiguration.KioskClientAds.AdServerUrl, $"api/ads/{id}/expire", null, HttpMethod.Post, _requestHeaders, true);
        }
    }
}
