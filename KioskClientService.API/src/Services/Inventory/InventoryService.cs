/*
 * Turns inventory and proxy API calls into the service's response objects and logs the outcome of
 * each. Merchandizing reads and updates start from a default-200 response, copy the APIResponse
 * onto it and pull out the payload. Sync, DiscAction and DiscFraud echo the request's MessageId
 * and count only status 200 as success. KioskTitlesCount goes to the proxy API instead and turns
 * any exception into a 500 result. None of these methods rethrows a failure from the client; each
 * returns a result object instead.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using KioskClientService.API.App;
using KioskClientService.API.Services.Inventory.API;
using KioskClientService.API.Services.Inventory.Models;
using KioskClientService.API.Services.ProxyApi;
using Microsoft.Extensions.Logging;

namespace KioskClientService.API.Services.Inventory
{
    public class InventoryService : IInventoryService
    {
        private IInventoryApiClient _inventoryClient;
        private readonly ILogger<InventoryService> _logger;
        private IProxyApi _proxyApi;

        public InventoryService(IInventoryApiClient inventoryApiClient, ILogger<InventoryService> logger, IProxyApi proxyApi)
        {
            _inventoryClient = inventoryApiClient;
            _logger = logger;
            _proxyApi = proxyApi;
        }

        /// <summary>
        /// Asks for today's orders in UTC with no order type filter. On failure,
        /// MerchandizingOrders stays null, so Scrub then reports "0 orders found".
        /// </summary>
        public async Task<GetMerchandizingOrdersResponse> GetAllCurrentMerchandizingOrders()
        {
            GetMerchandizingOrdersResponse result = new GetMerchandizingOrdersResponse();

            var response = await _inventoryClient.GetMerchandizingOrders(DateTime.UtcNow, null);
            // CopyTo runs before the null check below and is skipped for a null response, which
            // then goes to the else branch.
            response?.CopyTo(result);
            if (response != null && response.IsSuccessStatusCode)
            {
                result.MerchandizingOrders = response.Response;
            }
            else
            {
                // Reached on a null response or a non-success status; response.Exception may be null
                // when the server answered with an error code.
                _logger.LogErrorWithSource(response?.Exception, $"GetMerchandizingOrders was unsuccessful.");
                LogResponseErrors(response);
            }

            return result;
        }

        /// <summary>
        /// Null-safe: does nothing for a null response or an empty error list, and logs one line
        /// for each error otherwise.
        /// </summary>
        private void LogResponseErrors<T>(APIResponse<T> response)
        {
            if (response?.Errors != null && response.Errors.Count> 0)
            {
                foreach (Error e in response.Errors)
                {
                    _logger.LogErrorWithSource($"Error code {e.Code} message {e.Message}");
                }
            }
        }

        /// <summary>
        /// FailedBarcodes and Error are copied whenever the API returned a body, even with a
        /// failing status, so the caller still sees which barcodes failed. The failure logging
        /// below is checked separately from this copy.
        /// </summary>
        public async Task<UpdateMerchandizingStatusResponse> UpdateMerchandizingStatus(List<MerchandStatusUpdate> updates)
        {
            UpdateMerchandizingStatusResponse result = new UpdateMerchandizingStatusResponse();

            var response = await _inventoryClient.UpdateMerchandizingStatuses(updates);
            response?.CopyTo(result);
            if (response != null && response.Response != null)
            {
                result.FailedBarcodes = response.Response.Data;
                result.Error = response.Response.error;
            }

            if (response == null || !response.IsSuccessStatusCode)
            {
                _logger.LogErrorWithSource(response?.Exception, $"UpdateMerchandizingStatus was unsuccessful.");
                LogResponseErrors(response);
            }

            return result;
        }

        /// <summary>
        /// The request's MessageId is echoed so the caller can match the result to its request. A
        /// null client result becomes a failure with code "(V000)".
        /// </summary>
        public async Task<InventoryResponse> Sync(InventorySnapshotRequest request)
        {
            var result = new InventoryResponse() { MessageId = request.MessageId };
            _logger.LogInfoWithSource("Making Sync call to Inventory services api");
            var response = await _inventoryClient.Sync(request);
            if (response == null)
            {
                string message = "Null response returned from Inventory Services Sync api!";
                _logger.LogErrorWithSource(message);
                result.Success = false;
                result.Errors.Add(new Error() { Code = "(V000)", Message = message });
                return result;
            }

            // Success means exactly 200. A 201 or 204 from a deserialized body counts as a
            // failure.
            result.Success = response.StatusCode == 200;
            result.StatusCode = response.StatusCode;
            // The client's errors are appended after any set by the InventoryResponse constructor.
            result.Errors.AddRange(response.Errors);

            if (result.Success)
            {
                _logger.LogInfoWithSource("Sync was successful");
            }
            else
            {
                _logger.LogErrorWithSource("Sync was unsuccessful, errors: " + result.Errors.ToJson());
            }

            return result;

        }

        /// <summary>
        /// Same result mapping as Sync, through the disc action endpoint.
        /// </summary>
        public async Task<InventoryResponse> DiscAction(DiscActionRequest request)
        {
            var result = new InventoryResponse() { MessageId = request.MessageId };
            _logger.LogInfoWithSource("Making DiscAction call to Inventory services api");
            var response = await _inventoryClient.DiscAction(request);
            if (response == null)
            {
                string message = "Null response returned from Inventory Services DiscAction api!";
                _logger.LogErrorWithSource(message);
                result.Success = false;
                result.Errors.Add(new Error() { Code = "(V000)", Message = message });
                return result;
            }

            result.Success = response.StatusCode == 200;
            result.StatusCode = response.StatusCode;
            result.Errors.AddRange(response.Errors);
            if (result.Success)
            {
                _logger.LogInfoWithSource("DiscAction was successful");
            }
            else
            {
                _logger.LogErrorWithSource("DiscAction was unsuccessful, errors: " + result.Errors.ToJson());
            }

            return result;
        }

        /// <summary>
        /// Same result mapping as Sync, through the disc fraud endpoint.
        /// </summary>
        public async Task<InventoryResponse> DiscFraud(DiscFraudRequest request)
        {
            var result = new InventoryResponse() { MessageId = request.MessageId };
            _logger.LogInfoWithSource("Making DiscFraud call to Inventory services api");
            var response = await _inventoryClient.DiscFraud(request);
            if (response == null)
            {
                string message = "Null response returned from Inventory Services DiscFraud api!";
                _logger.LogErrorWithSource(message);
                result.Success = false;
                result.Errors.Add(new Error() { Code = "(V000)", Message = message });
                return result;
            }

            result.Success = response.StatusCode == 200;
            result.StatusCode = response.StatusCode;
            result.Errors.AddRange(response.Errors);

            if (result.Success)
            {
                _logger.LogInfoWithSource("DiscFraud was successful");
            }
            else
            {
                _logger.LogErrorWithSource("DiscFraud was unsuccessful, errors: " + result.Errors.ToJson());
            }

            return result;
        }

        /// <summary>
        /// Everything, including building the log message, runs inside the try. A null id list or a
        /// failing proxy call therefore ends as a 500 result with the exception message in Error,
        /// rather than an exception.
        /// </summary>
        public async Task<KioskTitlesCountResponse> KioskTitlesCount(KiosksAndTitlesPayload payload)
        {
            var result = new KioskTitlesCountResponse {MessageId = payload.MessageId};

            try
            {
                _logger.LogInfoWithSource(
                    $"calling kiosk titles count with kiosks: {string.Join(',', payload.KioskIds)}, titles: {string.Join(',', payload.TitleIds)}");

                var response = await _proxyApi.KioskTitlesCount(payload);

                if (response == null)
                {
                    var message = "no response returned from api call";
                    _logger.LogErrorWithSource(message);
                    result.StatusCode = System.Net.HttpStatusCode.InternalServerError;
                    result.Error = message;
                    return result;
                }

                if (response.IsSuccessStatusCode)
                {
                    result.StatusCode = System.Net.HttpStatusCode.OK;
                    // The counts are copied into the list the response starts with, so that list
                    // is never null.
                    result.KioskTitlesCount.AddRange(response.Response.KioskTitlesCount);
                    _logger.LogInfoWithSource($"found the following kiosk titles count results: {result.KioskTitlesCount.ToJson()}");
                    return result;
                }
                
                // Failures are logged at info level here, and CopyTo then moves the proxy API's
                // status and errors onto the result.
                _logger.LogInfoWithSource($"kiosk titles count failed with the following status code: {response.StatusCode}, error: {response.Errors.ToJson()}");

                response.CopyTo(result);
            }
            catch (Exception e)
            {
                _logger.LogErrorWithSource(e, "Exception during kiosk titles count");
                result.StatusCode = System.Net.HttpStatusCode.InternalServerError;
                result.Error = e.Message;
            }
            

            return result;
        }
        
    }
}
