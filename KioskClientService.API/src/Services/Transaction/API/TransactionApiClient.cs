/*
 * Calls the transaction cloud API for authorizations, returns, reservations, reconciliation,
 * customer offers and pickup validation. The constructor builds one header list from the
 * configured API key, sent under x-api-key, and the kiosk id. Most methods POST their request to a
 * fixed relative endpoint on the configured transaction URL through the injected HTTP service and
 * return its typed APIResponse unchanged. The offers call instead sends its own activity id
 * header. The promo check is a GET with the barcode in its path, and it swaps the service timeout
 * for the length of the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using KioskClientService.API.App;
using KioskClientService.API.Services.Configuration;
using KioskClientService.API.Services.HttpQueue;
using Microsoft.Extensions.Logging;

namespace KioskClientService.API.Services.Transaction.API
{
    public class TransactionApiClient : ITransactionApiClient
    {
        private readonly IKioskConfiguration _kioskConfiguration;
        private readonly IHttpService _httpService;
        private readonly ILogger<ITransactionApiClient> _logger;
        /// <summary>
        /// Built once in the constructor and shared by every call. GetCustomerOffers needs a
        /// different header, so it copies this list instead of changing it.
        /// </summary>
        private readonly List<Header> _requestHeaders;
        /// <summary>
        /// Zero when no store service is supplied.
        /// </summary>
        private readonly long _kioskId;
        private readonly IHttpQueueService _httpQueueService;

        /// <summary>
        /// Relative paths passed to the HTTP service together with TransactionApiUrl.
        /// </summary>
        private const string _authorizeEndpoint = "api/transaction/authorize";
        private const string _gcAuthEndpoint = "api/transaction/giftcardauthorize";
        private const string _pickupAuthEndpoint = "api/transaction/pickupauthorize";
        private const string _resvAuthEndpoint = "api/transaction/reservationauthorize";
        private const string _returnEndpoint = "api/transaction/return";
        private const string _cancelReservationEndpoint = "api/reservation/cancel";
        private const string _expireReservationEndpoint = "api/reservation/expire";
        private const string _reconcileEndpoint = "api/transaction/reconcile";
        private const string _reservationPickupEndpoint = "api/transaction/reservationPickup";
        private const string _customerOffersEndpoint = "api/customeroffers";
        private const string _pickupValidationEndpoint = "api/reservation/validatepickup";
        /// <summary>
        /// Header name under which the configured transaction API key is sent.
        /// </summary>
        private const string _transactionAuthHeader = "x-api-key";

        public TransactionApiClient(IStoreService store, IOptionsSnapshotKioskConfiguration optionsSnapshotKioskConfiguration,
            IHttpService httpService, ILogger<ITransactionApiClient> logger,
            IHttpQueueService httpQueueService)
        {
            _kioskConfiguration = optionsSnapshotKioskConfiguration;
            _httpService = httpService;
            _logger = logger;

            // A configured timeout of zero keeps the HTTP service's current timeout. The value is
            // set on the injected service object, so it applies to other requests sent through
            // that same instance.
            if(_kioskConfiguration.KioskClientDefault.TransactionApiTimeout != 0)
            {
                _httpService.Timeout = _kioskConfiguration.KioskClientDefault.TransactionApiTimeout;
            }

            // A null store gives kiosk id 0, and that value is then passed to the header builder.
            _kioskId = store?.KioskId ?? 0;
            
            var config = new KioskCloudClientConfiguration()
            {
                APIKey = _kioskConfiguration.KioskClientDefault.TransactionApiKey,
                AuthHeader = _transactionAuthHeader
            };

            _requestHeaders = config.GetKioskCloudHeaders(kioskId:_kioskId);
            _httpQueueService = httpQueueService;
        }

        /// <summary>
        /// Posts the authorization request. Nothing is caught here, so failures reach the caller
        /// either in the returned APIResponse or as exceptions from the HTTP service.
        /// </summary>
        public async Task<APIResponse<AuthorizeResponse>> Authorize(AuthorizeRequest request)
        {
            var response = await _httpService.SendRequest<AuthorizeResponse>(_kioskConfiguration.KioskClientDefault.TransactionApiUrl,
                _authorizeEndpoint, request, System.Net.Http.HttpMethod.Post, _requestHeaders,
                true);
            return response;
        }

        public async Task<APIResponse<GCAuthResponse>> GiftCardAuthorize(GCAuthRequest request)
        {
            var response = await _httpService.SendRequest<GCAuthResponse>(_kioskConfiguration.KioskClientDefault.TransactionApiUrl,
                _gcAuthEndpoint, request, System.Net.Http.HttpMethod.Post, _requestHeaders,
                true);
            return response;
        }

        /// <summary>
        /// Expects the same AuthorizeResponse shape as Authorize but posts to the pickup authorize
        /// endpoint.
        /// </summary>
        public async Task<APIResponse<AuthorizeResponse>> PickupAuthorize(PickupAuthorizeRequest request)
        {
            var response = await _httpService.SendRequest<AuthorizeResponse>(_kioskConfiguration.KioskClientDefault.TransactionApiUrl,
                _pickupAuthEndpoint, request, System.Net.Http.HttpMethod.Post, _requestHeaders, true);
            return response;
        }
        
        /// <summary>
        /// Takes the same AuthorizeRequest type as Authorize; only the endpoint is different.
        /// </summary>
        public async Task<APIResponse<AuthorizeResponse>> ReservationAuthorize(AuthorizeRequest request)
        {
            var response = await _httpService.SendRequest<AuthorizeResponse>(
                _kioskConfiguration.KioskClientDefault.TransactionApiUrl,
                _resvAuthEndpoint, request, System.Net.Http.HttpMethod.Post, _requestHeaders, true);
            return response;
        }

        /// <summary>
        /// Posts a return request to the return endpoint, which is separate from the promo check
        /// path built in ReturnPromoCheck.
        /// </summary>
        public async Task<APIResponse<ReturnResponse>> Return(ReturnRequest request)
        {
            var response = await _httpService.SendRequest<ReturnResponse>(_kioskConfiguration.KioskClientDefault.TransactionApiUrl,
                _returnEndpoint, request, System.Net.Http.HttpMethod.Post, _requestHeaders, true);
            return response;
        }

        /// <summary>
        /// Posts to the reservation cancel endpoint, which is different from the expire endpoint
        /// used by ExpireReservation.
        /// </summary>
        public async Task<APIResponse<CancelReservationResponse>> CancelReservation(CancelReservationRequest request)
        {
            var response = await _httpService.SendRequest<CancelReservationResponse>(_kioskConfiguration.KioskClientDefault.TransactionApiUrl,
                _cancelReservationEndpoint, request, System.Net.Http.HttpMethod.Post, _requestHeaders, true);
            return response;
        }

        public async Task<APIResponse<ExpireReservationResponse>> ExpireReservation(ExpireReservationRequest request)
        {
            var response = await _httpService.SendRequest<ExpireReservationResponse>(_kioskConfiguration.KioskClientDefault.TransactionApiUrl,
                _expireReservationEndpoint, request, System.Net.Http.HttpMethod.Post, _requestHeaders, true);
            return response;
        }

        /// <summary>
        /// Posts reconciliation data to the reconcile endpoint on the transaction API.
        /// </summary>
        public async Task<APIResponse<ReconcileResponse>> Reconcile(ReconcileRequest request)
        {
            var response = await _httpService.SendRequest<ReconcileResponse>(_kioskConfiguration.KioskClientDefault.TransactionApiUrl,
                _reconcileEndpoint, request, System.Net.Http.HttpMethod.Post, _requestHeaders, true);
            return response;
        }

        /// <summary>
        /// Returns a ReconcileResponse, the same type as Reconcile, even though it posts to the
        /// reservation pickup endpoint.
        /// </summary>
        public async Task<APIResponse<ReconcileResponse>> ReservationPickup(ReservationPickupRequest request)
        {
            var response = await _httpService.SendRequest<ReconcileResponse>(_kioskConfiguration.KioskClientDefault.TransactionApiUrl,
                _reservationPickupEndpoint, request, System.Net.Http.HttpMethod.Post, _requestHeaders, true);
            return response;
        }

        /// <summary>
        /// Copies the shared headers, drops any existing x-brarito-activityid entry and adds one
        /// set to the request's MessageId. Each offers call therefore carries its own activity id,
        /// and the shared list is left unchanged.
        /// </summary>
        public async Task<APIResponse<GetCustomerOffersResponse>> GetCustomerOffers(GetCustomerOffersRequest request)
        {
            var offersRequestHeaders = new List<Header>(_requestHeaders);
            // When no such header exists, SingleOrDefault returns null and Remove does nothing.
            offersRequestHeaders.Remove(offersRequestHeaders.SingleOrDefault(h => h.Key == "x-brarito-activityid"));
            offersRequestHeaders.Add(new Header("x-brarito-activityid",request.MessageId.ToString()));

            var response = await _httpService.SendRequest<GetCustomerOffersResponse>(_kioskConfiguration.KioskClientDefault.TransactionApiUrl,
                _customerOffersEndpoint, request, System.Net.Http.HttpMethod.Post, offersRequestHeaders, true);
            return response;
        }

        /// <summary>
        /// Posts to the reservation validatepickup endpoint, which is under the reservation path
        /// rather than the transaction path.
        /// </summary>
        public async Task<APIResponse<PickupValidationResponse>> PickupValidation(PickupValidationRequest request)
        {
            var response = await _httpService.SendRequest<PickupValidationResponse>(_kioskConfiguration.KioskClientDefault.TransactionApiUrl,
                _pickupValidationEndpoint, request, System.Net.Http.HttpMethod.Post, _requestHeaders, true);
            return response;
        }

        /// <summary>
        /// Sends a GET with no body and the shared headers, with the barcode inserted into the
        /// path.
        /// </summary>
        public async Task<APIResponse<ReturnPromoCheckApiResponse>> ReturnPromoCheck(string barcode)
        {
            // This local hides the class-level _returnEndpoint constant within this method only;
            // the constant itself does not change.
            string _returnEndpoint = $"api/transaction/return/{barcode}/promocheck";
            
            // This sets the timeout on the shared HTTP service rather than on this request alone.
            // The previous timeout is put back once this call completes.
            var previousTimeout = _httpService.Timeout;
            // A configured value of zero keeps the current timeout for this call.
            if(_kioskConfiguration.KioskClientDefault.ReturnPromoCheckTimeout != 0)
            {
                _httpService.Timeout = _kioskConfiguration.KioskClientDefault.ReturnPromoCheckTimeout;
            }

            try
            {
                var response = await _httpService.SendRequest<ReturnPromoCheckApiResponse>(_kioskConfiguration.KioskClientDefault.TransactionApiUrl,
                    _returnEndpoint, null, System.Net.Http.HttpMethod.Get, _requestHeaders, true);
                return response;
            }
            finally
            {
                // Runs whether SendRequest returns or throws, so the timeout is restored even when
                // the promo check fails.
                _httpService.Timeout = previousTimeout;
            }
        }
    }
}
