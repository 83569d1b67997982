/*
 * Wraps the inventory HTTP API for one kiosk. Each public method fills in a path template,
 * attaches API-key headers and sends the request through the injected IHttpService to the
 * InventoryApiUrl from configuration. GetMerchandizingOrders, UpdateMerchandizingStatuses and
 * GetProductGroupOrder return IHttpService's typed APIResponse unchanged. Sync, DiscAction and
 * DiscFraud instead read the raw HttpResponse and map it into an InventoryResponse themselves.
 * Those three take the kiosk id and activity id from the request rather than from the kiosk id
 * captured in the constructor. The constructor also sets the IHttpService timeout when
 * configuration gives a non-zero value.
 */
using KioskClientService.API.App;
using KioskClientService.API.Services.Configuration;
using KioskClientService.API.Services.Inventory.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.Inventory.API
{
    public class InventoryApiClient : IInventoryApiClient
    {
        private readonly IKioskConfiguration _kioskConfiguration;
        private readonly IHttpService _httpService;
        /// <summary>
        /// Captured once at construction from the store; it is 0 when no store is injected. The
        /// merchandizing and product-group calls use it for both the path and the headers.
        /// </summary>
        private long _kioskId;
        /// <summary>
        /// The {KioskId} and {OrderDate} placeholders are filled with plain string Replace, not a
        /// URI template library, so the names must match exactly.
        /// </summary>
        private const string _getMerchandizingOrdersEndpoint = "api/merchandizingorder/{KioskId}/{OrderDate}";
        private const string _updateMerchandizingStatusEndpoint = "api/disc/updatemerchandizingstatus";
        private const string _orderTypeField = "orderType";
        private const string _getProductGroupOrderEndpoint = "api/productgroupsortorder/{productGroupSortOrderType}";
        private const string _discActionEndpoint = "api/disc/discaction";
        private const string _discFraudEndpoint = "api/disc/discfraud";
        private const string _syncEndpoint = "api/kiosk/sync";
        /// <summary>
        /// Header name under which the configured inventory API key is sent.
        /// </summary>
        private const string _inventoryAuthHeader = "x-api-key";

        public InventoryApiClient(IStoreService store, IOptionsSnapshotKioskConfiguration optionsSnapshotKioskConfiguration, IHttpService httpService)
        {
            _kioskConfiguration = optionsSnapshotKioskConfiguration;
            _httpService = httpService;
            // A configured timeout of 0 means "not set", so the IHttpService keeps its own timeout
            // in that case.
            if (_kioskConfiguration.KioskClientDefault.InventoryApiTimeout != 0)
            {
                _httpService.Timeout = _kioskConfiguration.KioskClientDefault.InventoryApiTimeout;
            }
            _kioskId = store?.KioskId ?? 0;
        }

        /// <summary>
        /// Builds the base header list from the configured API key. A missing configuration section
        /// gives a null key rather than an exception. kioskId is passed on only when the caller
        /// supplies it.
        /// </summary>
        private List<Header> GetHeaders(long? kioskId = null)
        {
            var kccConfiguration = new KioskCloudClientConfiguration
            {
                APIKey = _kioskConfiguration?.KioskClientDefault?.InventoryApiKey,
                AuthHeader = _inventoryAuthHeader,
            };
            return kccConfiguration.GetKioskCloudHeaders(null, kioskId);
        }

        public async Task<APIResponse<MerchandizingOrdersResponse>> GetMerchandizingOrders(DateTime orderDate, MerchandizingOrderType? orderType)
        {
            // The date is written as yyyy-MM-dd in the path, and the time of day is dropped.
            var endpoint = _getMerchandizingOrdersEndpoint.Replace("{KioskId}", this._kioskId.ToString()).Replace("{OrderDate}", orderDate.ToString("yyyy-MM-dd"));

            if (orderType != null)
            {
                // The enum is sent as its underlying integer, not its name, and the query string
                // is left off entirely when orderType is null.
                endpoint += "?orderType=" + ((int)orderType).ToString();
            }
            var response = await _httpService.SendRequest<MerchandizingOrdersResponse>(this._kioskConfiguration.KioskClientDefault.InventoryApiUrl, endpoint, null, HttpMethod.Get, GetHeaders(_kioskId), false);
            return response;
        }

        public async Task<APIResponse<MerchandStatusUpdateResponse>> UpdateMerchandizingStatuses(List<MerchandStatusUpdate> updates)
        {
            // The update list is sent as the POST body as it is.
            var response = await _httpService.SendRequest<MerchandStatusUpdateResponse>(this._kioskConfiguration.KioskClientDefault.InventoryApiUrl, _updateMerchandizingStatusEndpoint, updates, HttpMethod.Post, GetHeaders(_kioskId), true);
            return response;
        }

        public async Task<APIResponse<GetProductGroupSortOrder>> GetProductGroupOrder(int productGroupSortOrderType)
        {
            var endpoint = _getProductGroupOrderEndpoint.Replace("{productGroupSortOrderType}", productGroupSortOrderType.ToString());
            var response = await _httpService.SendRequest<GetProductGroupSortOrder>(this._kioskConfiguration.KioskClientDefault.InventoryApiUrl, endpoint, null, HttpMethod.Get, GetHeaders(_kioskId), true);
            return response;
        }

        /// <summary>
        /// Maps the raw reply in three ways. No HttpResponse gives a synthetic 500 error. A success
        /// status gives the deserialized body. Any other status gives a failure whose message is
        /// the response body text.
        /// </summary>
        public async Task<InventoryResponse> Sync(InventorySnapshotRequest request)
        {
            var httpResponse = await _httpService.SendGZipRequest<InventoryResponse>(_kioskConfiguration.KioskClientDefault.InventoryApiUrl, _syncEndpoint, request, HttpMethod.Post, HeadersFromRequest(request), true);
            if (httpResponse.HttpResponse == null)
            {
                InventoryResponse result1 = new InventoryResponse() { Success = false, StatusCode = 500 };
                result1.Errors.Add(new Error() { Code = result1.StatusCode.ToString(), Message = $"No response from api call" });
                return result1;
            }

            string contentStr = await httpResponse.HttpResponse.Content.ReadAsStringAsync();

            if (httpResponse.HttpResponse.IsSuccessStatusCode)
            {
                // Newtonsoft builds the result through the parameterless constructor, so
                // StatusCode starts at 200 unless the body sets it. A body of "null" yields null,
                // which InventoryService.Sync handles.
                return JsonConvert.DeserializeObject<InventoryResponse>(contentStr);
            }
            else
            {
                InventoryResponse result = new InventoryResponse() { Success = false, StatusCode = (int)httpResponse.HttpResponse.StatusCode };
                // Code holds the status enum name while StatusCode holds the number; for example,
                // a 404 gives StatusCode 404 and Code "NotFound".
                result.Errors.Add(new Error() { Code = httpResponse.HttpResponse.StatusCode.ToString(), Message = contentStr });
                return result;
            }
        }

        /// <summary>
        /// Same response mapping as Sync, but the body is sent without gzip.
        /// </summary>
        public async Task<InventoryResponse> DiscAction(DiscActionRequest request)
        {
            var httpResponse = await _httpService.SendRequest<InventoryResponse>(_kioskConfiguration.KioskClientDefault.InventoryApiUrl, _discActionEndpoint, request, HttpMethod.Post, HeadersFromRequest(request), true);

            if (httpResponse.HttpResponse == null)
            {
                InventoryResponse result1 = new InventoryResponse() { Success = false, StatusCode = 500 };
                result1.Errors.Add(new Error() { Code = result1.StatusCode.ToString(), Message = $"No response from api call" });
                return result1;
            }

            string contentStr = await httpResponse.HttpResponse.Content.ReadAsStringAsync();

            if (httpResponse.HttpResponse.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<InventoryResponse>(contentStr);
            }
            else
            {
                InventoryResponse result = new InventoryResponse() { Success = false, StatusCode = (int)httpResponse.HttpResponse.StatusCode };
                result.Errors.Add(new Error() { Code = httpResponse.HttpResponse.StatusCode.ToString(), Message = contentStr });
                return result;
            }
        }

        /// <summary>
        /// Same response mapping as DiscAction, posted to the fraud endpoint.
        /// </summary>
        public async Task<InventoryResponse> DiscFraud(DiscFraudRequest request)
        {
            var httpResponse = await _httpService.SendRequest<InventoryResponse>(_kioskConfiguration.KioskClientDefault.InventoryApiUrl, _discFraudEndpoint, request, HttpMethod.Post, HeadersFromRequest(request), true);
            if (httpResponse.HttpResponse == null)
            {
                InventoryResponse result1 = new InventoryResponse() { Success = false, StatusCode = 500 };
                result1.Errors.Add(new Error() { Code = result1.StatusCode.ToString(), Message = $"No response from api call" });
                return result1;
            }

            string contentStr = await httpResponse.HttpResponse.Content.ReadAsStringAsync();

            if (httpResponse.HttpResponse.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<InventoryResponse>(contentStr);
            }
            else
            {
                InventoryResponse result = new InventoryResponse() { Success = false, StatusCode = (int)httpResponse.HttpResponse.StatusCode };
                result.Errors.Add(new Error() { Code = httpResponse.HttpResponse.StatusCode.ToString(), Message = contentStr });
                return result;
            }
        }


        /// <summary>
        /// Starts from headers built without a kiosk id, then sets the activity id and kiosk id
        /// headers from the request. For each key it removes the old header before adding the new
        /// one, which leaves a single header per key. SingleOrDefault throws if the list already
        /// holds two headers with that key.
        /// </summary>
        private List<Header> HeadersFromRequest(InventoryBaseRequest request)
        {
            var _headers = GetHeaders();
            _headers.Remove(_headers.SingleOrDefault(h => h.Key == "x-brarito-activityid"));
            _headers.Add(new Header("x-brarito-activityid", request.MessageId.ToString()));
            _headers.Remove(_headers.SingleOrDefault(h => h.Key == "x-brarito-kioskid"));
            _headers.Add(new Header("x-brarito-kioskid", request.KioskId.ToString()));
            return _headers;
        }
    }
}
