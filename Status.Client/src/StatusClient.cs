/*
 * Reports device status and reboot status by sending authenticated POST requests to a configurable
 * API, then returns the parsed StandardResponse. Both methods take the same path: build a message
 * through IHttpService with a bearer token from the request's ApiKey, send it with a 5000
 * argument, deserialize the JSON body and log the outcome. Exceptions raised along that path
 * become a StandardResponse built from the exception instead of propagating.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using DeviceService.ComponentModel.Requests;
using DeviceService.ComponentModel.Responses;
using HttpHelper;
using Newtonsoft.Json;
using Serilog;

namespace Status.Client
{
    public interface IStatusClient
    {
        Task<StandardResponse> PostDeviceStatus(DeviceStatusRequest request);
        Task<StandardResponse> PostRebootStatus(RebootStatusRequest request);
    }
    public class StatusClient : IStatusClient
    {
        private readonly IHttpService _httpService;
        private readonly ILogger _logger;
        /// <summary>
        /// Header name paired with the "Bearer {ApiKey}" value on every request.
        /// </summary>
        private const string AUTHHEADER = "Authorization";

        public StatusClient(IHttpService httpService, ILogger logger)
        {
            _httpService = httpService;
            _logger = logger;
        }

        public async Task<StandardResponse> PostDeviceStatus(DeviceStatusRequest request)
        {
            var response = default(StandardResponse);

            try
            {
                // Device and reboot reports share the {ApiUrl}/api/KioskData endpoint; only the
                // first argument and the request type differ, and request.Status is passed as the
                // payload.
                var message = _httpService.GenerateRequest("DeviceStatus", request.Status, HttpMethod.Post,
                                                             AUTHHEADER, $"Bearer {request.ApiKey}", $"{request.ApiUrl}/api/KioskData");
                var res = await _httpService.SendRequest(message, 5000);
                response = JsonConvert.DeserializeObject<StandardResponse>(await res.Content?.ReadAsStringAsync());
            }
            catch (Exception ex)
            {
                // Failures become a returned result, so the log line below runs on success and on
                // error alike.
                response = new StandardResponse(ex);
            }

            _logger.Information($"PostDeviceStatus Result: {JsonConvert.SerializeObject(response)}");

            return response;
        }

        public async Task<StandardResponse> PostRebootStatus(RebootStatusRequest request)
        {
            var response = default(StandardResponse);

            try
            {
                // Same endpoint and header as PostDeviceStatus, tagged "RebootStatus".
                var message = _httpService.GenerateRequest("RebootStatus", request.Status, HttpMethod.Post,
                                                             AUTHHEADER, $"Bearer {request.ApiKey}", $"{request.ApiUrl}/api/KioskData");
                var res = await _httpService.SendRequest(message, 5000);
                response = JsonConvert.DeserializeObject<StandardResponse>(await res.Content?.ReadAsStringAsync());
            }
            catch (Exception ex)
            {
                response = new StandardResponse(ex);
            }

            _logger.Information($"PostRebootStatus Result: {JsonConvert.SerializeObject(response)}");

            return response;
        }
    }
}
