/*
 * Posts kiosk client events to the kiosk data service. The URL, timeout, API key and auth header
 * come from the KioskClientDefault configuration section.
 */
using KioskClientService.API.App;
using KioskClientService.API.Services.Configuration;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.Analytics.KioskDataService
{
    public class KioskDataServiceClient : IKioskDataServiceClient
    {
        private readonly IHttpService _httpService;
        private readonly ILogger<KioskDataServiceClient> _logger;
        private readonly IKioskConfiguration _kioskConfiguration;
        private readonly List<Header> _requestHeaders;

        public KioskDataServiceClient(
            IStoreService store,
            IHttpService httpService,
            ILogger<KioskDataServiceClient> logger,
            IOptionsSnapshotKioskConfiguration optionsSnapshotKioskConfiguration)
        {
            _httpService = httpService;
            _logger = logger;
            _kioskConfiguration = optionsSnapshotKioskConfiguration;
            // A configured timeout of 0 leaves the HTTP service's own timeout unchanged.
            if (_kioskConfiguration.KioskClientDefault.KioskDataServiceTimeout != 0)
            {
                _httpService.Timeout = _kioskConfiguration.KioskClientDefault.KioskDataServiceTimeout;
            }

            // Headers are built once, here, and reused for every post; the kiosk id passed in is
            // null when no store service is given.
            _requestHeaders = new KioskCloudClientConfiguration
            {
                APIKey = _kioskConfiguration.KioskClientDefault.KioskDataServiceAPIKey,
                AuthHeader = _kioskConfiguration.KioskClientDefault.KioskDataServiceAuthHeader
            }.GetKioskCloudHeaders(kioskId: store?.KioskId);
        }

        public async Task<APIResponse<AnalyticsResponse>> PostKioskClientEvent(KioskClientEventRequest request)
        {
            // The base URL is read on each call, while the headers stay fixed from construction.
            var url = _kioskConfiguration.KioskClientDefault.KioskDataServiceUrl;
            var relativeUri = "api/KioskData/KioskClientServiceEvent";

            return await _httpService.SendRequest<AnalyticsResponse>(url, relativeUri, request, HttpMethod.Post, _requestHeaders);
        }
    }
}
