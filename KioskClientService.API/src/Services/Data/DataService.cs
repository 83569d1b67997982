/*
 * Handles kiosk data requests from the incoming HTTP pipeline by forwarding them to IDataClient
 * and unwrapping the result. Each public method passes a label, the original HttpRequest, the
 * typed request and the matching client method to the private Send. Every typed request goes in as
 * a KioskBaseRequest. Send awaits the client call, then calls CheckAndReplay on the response with
 * the request's MessageId, the original HttpRequest and the queue service. Only the inner
 * KioskDataResponse goes back to the caller.
 */
using KioskClientService.API.App;
using KioskClientService.API.Models.DataModels;
using KioskClientService.API.Models.PricingModels;
using KioskClientService.API.Models.RequestHeadersModels;
using KioskClientService.API.Services.Database;
using KioskClientService.API.Services.HttpQueue;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.Data
{
    internal class DataService : IDataService
    {
        private readonly ILogger<IDataService> _logger;

        private readonly IDataClient _client;

        private readonly IHttpQueueService _queue;

        public DataService(
            ILogger<IDataService> logger,
            IDataClient client,
            IHttpQueueService queue)
        {
            _logger = logger;
            
            _client = client;
            
            _queue = queue;
        }

        /// <summary>
        /// The client method is passed as a delegate, so the client call runs inside Send and its
        /// exceptions propagate unhandled.
        /// </summary>
        public async Task<KioskDataResponse> SendAuditEvent(HttpRequest httpRequest, AuditEventRequest request)
        {
            var httpResponse = await Send(
                "AuditEvent", 
                httpRequest,
                request, 
                _client.SendAuditEvent);

            return httpResponse;
        }

        public async Task<KioskDataResponse> SendKioskAlert(HttpRequest httpRequest, KioskAlertRequest request)
        {
            var httpResponse = await Send(
                "KioskAlert",
                httpRequest,
                request,
                _client.SendKioskAlert);

            return httpResponse;
        }

        public async Task<KioskDataResponse> SendKioskEvents(HttpRequest httpRequest, KioskEventsRequest request)
        {
            var httpResponse = await Send(
                "KioskEvents",
                httpRequest,
                request,
                _client.SendKioskEvents);

            return httpResponse;
        }

        public async Task<KioskDataResponse> SendKioskFunctionCheck(HttpRequest httpRequest, KioskFunctionCheckRequest request)
        {
            var httpResponse = await Send(
                "KioskFunctionCheck",
                httpRequest,
                request,
                _client.SendKioskFunctionCheck);

            return httpResponse;
        }

        public async Task<KioskDataResponse> SendProperties(HttpRequest httpRequest, KioskPropertiesRequest request)
        {
            var httpResponse = await Send(
                "KioskProperties",
                httpRequest,
                request,
                _client.SendProperties);

            return httpResponse;
        }

        public async Task<KioskDataResponse> SendStatistics(HttpRequest httpRequest, KioskStatisticsRequest request)
        {
            var httpResponse = await Send(
                 "KioskStatistics",
                 httpRequest,
                 request,
                 _client.SendStatistics);

            return httpResponse;
        }

        public async Task<KioskDataResponse> SendVersions(HttpRequest httpRequest, KioskVersionRequest request)
        {
            var httpResponse = await Send(
                "KioskVersions",
                httpRequest,
                request,
                _client.SendVersions);

            return httpResponse;
        }

        /// <summary>
        /// The order matters: the client call runs first, and CheckAndReplay is called on its
        /// result afterwards.
        /// </summary>
        private async Task<KioskDataResponse> Send(
            string name,
            HttpRequest httpRequest,
            KioskBaseRequest request, 
            DataClientMethod method)
        {
            // method is one of IDataClient's senders, which fit the DataClientMethod delegate
            // type.
            APIResponse<KioskDataResponse> httpResponse = await method.Invoke(request);

            // This null check covers only the MessageId read, because the client call above has
            // already run with the same request.
            if (request != null)
            {
                httpResponse.CheckAndReplay(request.MessageId, httpRequest, _queue);
            }

            // The APIResponse wrapper is dropped here, after CheckAndReplay has been called on it.
            return httpResponse.Response;
        }
    }
}
