/*
 * Wraps the Vistar ad service for one kiosk. Each call builds its request from the kiosk
 * configuration (base URL, API key, network id) and sends it through the injected HTTP service,
 * returning that service's APIResponse. GetAssets and GetAd send to fixed relative paths under the
 * configured URL. The proof-of-play and expiration calls instead send to a full URL carried on
 * their request object, with no base URL and no body. The constructor may set the HTTP service
 * timeout, which then applies to every later call made through it.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using KioskClientService.API.App;
using System.Net.Http;
using System.Collections.Generic;
using KioskClientService.API.Services.Configuration;

namespace KioskClientService.API.Vistar
{
    public class VistarAPIClient : IVistarAPIClient
    {
        private readonly IHttpService _httpService;
        private readonly ILogger<VistarAPIClient> _logger;
        private readonly IOptionsSnapshotKioskConfiguration _kioskConfiguration;

        public VistarAPIClient(IHttpService httpService, ILogger<VistarAPIClient> logger, IOptionsSnapshotKioskConfiguration kioskConfiguration)
        {
            _httpService = httpService;
            _kioskConfiguration = kioskConfiguration;
            _logger = logger;

            // A configured timeout of 0, the int default, counts as unset and leaves the HTTP
            // service's own timeout in place; any other value is assigned.
            if (_kioskConfiguration.KioskClientAds.VistarTimeout != default(int))
            {
                _httpService.Timeout = _kioskConfiguration.KioskClientAds.VistarTimeout;
            }
        }

        /// <summary>
        /// Gets the assets Vistar may serve to the kiosk within the next 24 hours.
        /// </summary>
        public async Task<APIResponse<VistarGetAssetsResponse>> GetAssets(long kioskId, List<VistarDisplayArea> displayArea)
        {
            // The request object is sent with GET, and how it is encoded is left to the HTTP
            // service. display_time is 24 hours after local now, in Unix seconds; for example, now
            // at 12:00:00 UTC gives the epoch second of 12:00:00 the next day.
            var response = await _httpService.SendRequest<VistarGetAssetsResponse>(_kioskConfiguration.KioskClientAds.VistarUrl, "api/v1/get_asset/json",
                new VistarGetAssetRequest
                {
                    device_id = "kiosk",
                    direct_connection = false,
                    device_attribute = new List<VistarDeviceAttribute>(),
                    display_area = displayArea,
                    venue_id = kioskId.ToString(),
                    display_time = new DateTimeOffset(DateTime.Now).AddHours(24).ToUnixTimeSeconds(),
                    api_key = _kioskConfiguration.KioskClientAds.VistarAPIKey,
                    network_id = _kioskConfiguration.KioskClientAds.VistarNetworkId
                }, HttpMethod.Get);
            return response;
        }

        /// <summary>
        /// Get ad response from Vistar will use to determine if ad can be displayed.
        /// </summary>
        public async Task<APIResponse<VistarGetAdResponse>> GetAd(long kioskId, List<VistarDisplayArea> displayArea)
        {
            // Adding 10 ms before truncating to whole seconds usually leaves display_time at the
            // current second.
            var response = await _httpService.SendRequest<VistarGetAdResponse>(_kioskConfiguration.KioskClientAds.VistarUrl, "api/v1/get_ad/json",
                new VistarGetAdRequest
                {
                    device_id = "kiosk",
                    direct_connection = false,
                    device_attribute = new List<VistarDeviceAttribute>(),
                    display_area = displayArea,
                    venue_id = kioskId.ToString(),
                    display_time = new DateTimeOffset(DateTime.Now).AddMilliseconds(10).ToUnixTimeSeconds(),
                    api_key = _kioskConfiguration.KioskClientAds.VistarAPIKey,
                    network_id = _kioskConfiguration.KioskClientAds.VistarNetworkId
                }, HttpMethod.Post);

            // On success, a missing advertisement list becomes an empty one, so callers can
            // iterate it without a null check; failed responses pass through unchanged.
            if (response.IsSuccessStatusCode && response.Response.advertisement == null)
            {
                response.Response.advertisement = new List<VistarAdvertisement>();
            }

            return response;
        }

        /// <summary>
        /// Proof of play for the ad being displayed.  This is needed per ad.  
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<APIResponse<VistarProofOfPlayResponse>> GetProofOfPlay(VistarProofOfPlayRequest request)
        {
            // The proof-of-play URL is passed as the path, with a null base URL and a null body.
            var response = await _httpService.SendRequest<VistarProofOfPlayResponse>(null, request.ProofOfPlayUrl, null, HttpMethod.Get);
            
            return response;
        }

        /// <summary>
        /// Informs Vistar when the agent will expire all its ads.  
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<APIResponse<VistarExpirationResponse>> GetExpiration(VistarExpirationRequest request)
        {
            // A null expiration URL is sent as an empty path rather than null.
            var response = await _httpService.SendRequest<VistarExpirationResponse>(null, request.ExpirationUrl ?? "", null, HttpMethod.Get);

            return response;
        }
    }
}
