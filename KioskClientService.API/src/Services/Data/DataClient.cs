/*
 * Posts kiosk data requests to the remote kiosk data service, with one public method for each kind
 * of data. Each public method reads MessageId and KioskId from the request and passes them, the
 * request body and a fixed route to the private Send. Send is the only place that builds headers
 * and calls IHttpService. Headers and the base URL are read from the shared KioskClientDefault
 * configuration on every call, so the class keeps nothing between calls except its injected
 * dependencies.
 */
using KioskClientService.API.App;
using KioskClientService.API.Models.DataModels;
using KioskClientService.API.Models.PricingModels;
using KioskClientService.API.Services.Configuration;
using Microsoft.Extensions.Logging;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.Data
{
    internal class DataClient : IDataClient
    {
        private readonly ILogger<IDataClient> _logger;

        private readonly IKioskConfiguration _kioskConfiguration;

        private readonly IHttpService _httpService;

        public DataClient(
            ILogger<IDataClient> logger, 
            IOptionsSnapshotKioskConfiguration optionsSnapshotKioskConfiguration,  
            IHttpService httpService)
        {
            _logger = logger;

            // The snapshot configuration is stored through its IKioskConfiguration view, and Send
            // reads KioskClientDefault from it on each call.
            _kioskConfiguration = optionsSnapshotKioskConfiguration;

            _httpService = httpService;
        }

        /// <summary>
        /// Like the other public senders, this reads MessageId and KioskId from the request, so a
        /// null request throws before anything is sent. Only the route differs between the senders.
        /// </summary>
        public async Task<APIResponse<KioskDataResponse>> SendAuditEvent(KioskBaseRequest request)
        {
            var httpResponse = await Send(
                request.MessageId,
                request.KioskId,
                request,
                "api/kioskdata/auditevent");

            return httpResponse;
        }

        public async Task<APIResponse<KioskDataResponse>> SendKioskAlert(KioskBaseRequest request)
        {
            var httpResponse = await Send(
                request.MessageId,
                request.KioskId,
                request,
                "api/kioskdata/kioskalert");

            return httpResponse;
        }

        public async Task<APIResponse<KioskDataResponse>> SendKioskEvents(KioskBaseRequest request)
        {
            var httpResponse = await Send(
                request.MessageId,
                request.KioskId,
                request,
                "api/kioskdata/kioskevents");

            return httpResponse;
        }

        public async Task<APIResponse<KioskDataResponse>> SendKioskFunctionCheck(KioskBaseRequest request)
        {
            var httpResponse = await Send(
                request.MessageId,
                request.KioskId,
                request,
                "api/kioskdata/kioskfunctioncheck");

            return httpResponse;
        }

        public async Task<APIResponse<KioskDataResponse>> SendProperties(KioskBaseRequest request)
        {
            var httpResponse = await Send(
                request.MessageId,
                request.KioskId,
                request,
                "api/kioskdata/kioskproperties");

            return httpResponse;
        }

        public async Task<APIResponse<KioskDataResponse>> SendStatistics(KioskBaseRequest request)
        {
            var httpResponse = await Send(
                request.MessageId,
                request.KioskId,
                request,
                "api/kioskdata/kioskstatistics");

            return httpResponse;
        }

        public async Task<APIResponse<KioskDataResponse>> SendVersions(KioskBaseRequest request)
        {
            var httpResponse = await Send(
                request.MessageId,
                request.KioskId,
                request,
                "api/kioskdata/kioskversion");

            return httpResponse;
        }

        /// <summary>
        /// Posts payload to api, a path relative to KioskDataServiceUrl, and returns the wrapped
        /// response unchanged. It does not catch anything, so exceptions from IHttpService reach
        /// the caller.
        /// </summary>
        private async Task<APIResponse<KioskDataResponse>> Send(
            Guid messageId, 
            long kioskId, 
            KioskBaseRequest payload, 
            string api)
        {
            // A new header configuration is built on every call from the API key and auth header.
            // It is then given this message id and kiosk id, so each request carries its own
            // identifiers.
            var httpHeaders = new KioskCloudClientConfiguration
            {
                APIKey = _kioskConfiguration.KioskClientDefault.KioskDataServiceAPIKey,
                AuthHeader = _kioskConfiguration.KioskClientDefault.KioskDataServiceAuthHeader
            }.GetKioskCloudHeaders(messageId, kioskId);

            // The method is always POST, and the final false goes to IHttpService unchanged.
            var httpResponse = await _httpService.SendRequest<KioskDataResponse>(
                _kioskConfiguration.KioskClientDefault.KioskDataServiceUrl,
                api,
                payload,
                HttpMethod.Post,
                httpHeaders,
                false);

            return httpResponse;
        }
    }
}
