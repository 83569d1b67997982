/*
 * Sends this kiosk service's calls to the proxy service. Each public method builds a relative path
 * from one of the api group prefixes and passes it, with the verb, body, base URL and a header
 * list, to the shared IHttpService, returning that service's APIResponse unchanged. The
 * constructor fixes the API key, the optional timeout and the store's kiosk id for the life of the
 * instance. Headers come either from the kiosk cloud configuration with a caller's message id, or
 * from GetHeaders, which makes a fresh message id and adds gzip. UpdateAccountAsync is the only
 * method that changes the shared timeout.
 */
using Microsoft.Extensions.Logging;
using KioskClientService.API.App;
using KioskClientService.API.Models;
using KioskClientService.API.Models.EstimateAccrualModels;
using KioskClientService.API.Models.InstallerModels;
using KioskClientService.API.Models.KioskModels;
using KioskClientService.API.Services.Configuration;
using KioskClientService.API.Services.Inventory.Models;
using KioskClientService.API.Services.Promotion;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using KioskClientService.API.Services.Pricing;

namespace KioskClientService.API.Services.ProxyApi
{
    partial class ProxyApi : IProxyApi
    {
        private readonly IApplicationSettings _applicationSettings;
        private readonly IKioskConfiguration _kioskConfiguration;
        private readonly IHttpService _httpService;
        private readonly ILogger<IProxyApi> _logger;

        /// <summary>
        /// Built once from the configured API key and the x-api-key header name. Every call derives
        /// its headers from it.
        /// </summary>
        private KioskCloudClientConfiguration _kioskCloudClientConfiguration;

        /// <summary>
        /// Kiosk id of the current store, or 0 when no store service was given. It is used by calls
        /// that take no kiosk id of their own.
        /// </summary>
        private long _kioskId;

        //api groups
        private const string _cms = "api/cms";
        private const string _customerProfile = "api/customerprofile";
        private const string _installer = "api/installer";
        private const string _inventory = "api/inventory";
        private const string _kiosk = "api/kiosk";
        private const string _loyalty = "api/loyalty";
        private const string _marketing = "api/marketing";
        private const string _planogram = "api/planogram";
        private const string _pricing = "api/pricing";
        private const string _promotion = "api/promotion";
        private const string _subscription = "api/subscription";
        private const string _product = "api/product";

        // Proxy API authentication header
        private const string _proxyAuthHeader = "x-api-key";

        public ProxyApi(IStoreService store,
                        IOptionsSnapshotKioskConfiguration optionsSnapshotKioskConfiguration,
                        IApplicationSettings applicationSettings,
                        IHttpService httpService,
                        ILogger<IProxyApi> logger)
        {
            _kioskConfiguration = optionsSnapshotKioskConfiguration;
            _applicationSettings = applicationSettings;
            _httpService = httpService;
            _logger = logger;

            // A configured timeout of 0 keeps whatever timeout the HTTP service already has.
            if (_kioskConfiguration.KioskClientProxyApi.ProxyApiTimeout != 0)
            {
                _httpService.Timeout = _kioskConfiguration.KioskClientProxyApi.ProxyApiTimeout;
            }

            _kioskCloudClientConfiguration = new KioskCloudClientConfiguration
            {
                APIKey = _kioskConfiguration.KioskClientProxyApi.ProxyApiKey,
                AuthHeader = _proxyAuthHeader
            };

            _kioskId = store?.KioskId ?? 0;
        }

        /// <summary>
        /// A configured proxy URL wins, and a null or empty one falls back to the application's
        /// default proxy service URL. It is read on every call rather than stored.
        /// </summary>
        private string ProxyApiUrl => !string.IsNullOrEmpty(_kioskConfiguration.KioskClientProxyApi.ProxyApiUrl) ? _kioskConfiguration.KioskClientProxyApi.ProxyApiUrl : _applicationSettings.AppSettings.DefaultProxyServiceUrl;


        public async Task<APIResponse<GetProxySubscriptionPlanResponse>> GetSubscriptionPlans()
        {
            const string api = _subscription + "/subscriptionplans";

            // Uses the store's kiosk id with a freshly generated message id and gzip.
            var result = await _httpService.SendRequest<GetProxySubscriptionPlanResponse>(ProxyApiUrl, api, null, HttpMethod.Get, GetHeaders(_kioskId), true);

            return result;
        }

        public async Task<APIResponse<CustomerProfileKioskLoginResponse>> Login(CustomerProfileLoginRequest request)
        {
            const string api = _customerProfile + "/login";

            // The request's own message id and kiosk id go into the headers. No gzip header is
            // appended here.
            var result = await _httpService.SendRequest<CustomerProfileKioskLoginResponse>(ProxyApiUrl, api, request, HttpMethod.Post, _kioskCloudClientConfiguration.GetKioskCloudHeaders(request.MessageId, request.KioskId), true);

            return result;
        }

        public async Task<APIResponse<PendingStatesResponse>> GetPendingStates()
        {
            const string api = _installer + "/getpendingstates";

            // All four installer lookups send no message id, add no gzip and pass false as the
            // last argument, where every other call passes true.
            var result = await _httpService.SendRequest<PendingStatesResponse>(ProxyApiUrl, api, null, HttpMethod.Get, _kioskCloudClientConfiguration.GetKioskCloudHeaders(null, _kioskId), false);

            return result;
        }

        public async Task<APIResponse<PendingBannersResponse>> GetPendingBanners(int stateid)
        {
            // For example, stateid 5 gives api/installer/getpendingbanners?stateid=5.
            string api = _installer + $"/getpendingbanners?stateid={stateid}";

            var result = await _httpService.SendRequest<PendingBannersResponse>(ProxyApiUrl, api, null, HttpMethod.Get, _kioskCloudClientConfiguration.GetKioskCloudHeaders(null, _kioskId), false);

            return result;
        }

        public async Task<APIResponse<PendingKiosksResponse>> GetPendingKiosks(short stateid, int bannerid)
        {
            // For example, stateid 3 and bannerid 12 give
            // api/installer/getpendingkiosks?stateid=3&bannerid=12.
            string api = _installer + $"/getpendingkiosks?stateid={stateid}&bannerid={bannerid}";

            var result = await _httpService.SendRequest<PendingKiosksResponse>(ProxyApiUrl, api, null, HttpMethod.Get, _kioskCloudClientConfiguration.GetKioskCloudHeaders(null, _kioskId), false);

            return result;
        }

        public async Task<APIResponse<OpsMarketResponse>> GetOpsMarket(long kioskid)
        {
            string api = _installer + $"/getopsmarket?kioskid={kioskid}";

            // The header uses the kioskid argument, not the store's kiosk id.
            var result = await _httpService.SendRequest<OpsMarketResponse>(ProxyApiUrl, api, null, HttpMethod.Get, _kioskCloudClientConfiguration.GetKioskCloudHeaders(null, kioskid), false);

            return result;
        }

        public async Task<APIResponse<KioskAuthenticateResponse>> Authenticate(KioskAuthenticateRequest request)
        {
            const string api = _kiosk + "/authenticate";

            // Authentication sends no message id, only the request's kiosk id.
            var result = await _httpService.SendRequest<KioskAuthenticateResponse>(ProxyApiUrl, api, request, HttpMethod.Post, _kioskCloudClientConfiguration.GetKioskCloudHeaders(null, request.KioskId), true);

            return result;
        }

        public async Task<APIResponse<EmailConfirmationResponse>> EmailConfirmation(EmailConfirmationPayload payload)
        {
            const string api = _marketing + "/emailconfirmation";

            // The marketing, loyalty and promotion posts all take the message id and kiosk id from
            // their payload.
            var result = await _httpService.SendRequest<EmailConfirmationResponse>(ProxyApiUrl, api, payload, HttpMethod.Post, _kioskCloudClientConfiguration.GetKioskCloudHeaders(payload.MessageId, payload.KioskId), true);

            return result;
        }

        public async Task<APIResponse<KioskOptInResponse>> KioskOptIn(KioskOptInPayload payload)
        {
            const string api = _marketing + "/kioskoptin";

            var result = await _httpService.SendRequest<KioskOptInResponse>(ProxyApiUrl, api, payload, HttpMethod.Post, _kioskCloudClientConfiguration.GetKioskCloudHeaders(payload.MessageId, payload.KioskId), true);

            return result;
        }

        public async Task<APIResponse<GetProxyBraritoPlusPromoCampaignsResponse>> GetBraritoPlusPromoCampaigns()
        {
            const string api = _subscription + "/redboxpluspromocampaigns";
            // Like GetSubscriptionPlans, uses the store's kiosk id with a fresh message id and
            // gzip.
            var result = await _httpService.SendRequest<GetProxyBraritoPlusPromoCampaignsResponse>(ProxyApiUrl, api, null, HttpMethod.Get, GetHeaders(_kioskId), true);

            return result;
        }

        public async Task<APIResponse<ServerLoyaltyResponse>> EstimateAccrualAsync(CartPayload payload)
        {
            const string api = _loyalty + "/estimateaccrual";

            var result = await _httpService.SendRequest<ServerLoyaltyResponse>(ProxyApiUrl, api, payload, HttpMethod.Post, _kioskCloudClientConfiguration.GetKioskCloudHeaders(payload.MessageId, payload.KioskId), true);

            return result;
        }

        public async Task<APIResponse<ServerLoyaltyResponse>> EstimateRedemptionAsync(CartPayload payload)
        {
            const string api = _loyalty + "/estimateredemption";

            var result = await _httpService.SendRequest<ServerLoyaltyResponse>(ProxyApiUrl, api, payload, HttpMethod.Post, _kioskCloudClientConfiguration.GetKioskCloudHeaders(payload.MessageId, payload.KioskId), true);

            return result;
        }

        public async Task<APIResponse<UpdateAccountResponse>> UpdateAccountAsync(UpdateAccountPayload payload)
        {
            const string api = _loyalty + "/updateaccount";
            // Saves the current timeout, raises it to 60000 for this one call, and restores the
            // saved value once the await returns. The HTTP service is shared by every method of
            // this instance, so the restore is what lets later calls see the configured value
            // again.
            int hold = _httpService.Timeout;
            _httpService.Timeout = 60000;
            var result = await _httpService.SendRequest<UpdateAccountResponse>(ProxyApiUrl, api, payload, HttpMethod.Post, _kioskCloudClientConfiguration.GetKioskCloudHeaders(payload.MessageId, payload.KioskId), true);
            _httpService.Timeout = hold;
            return result;
        }

        public async Task<APIResponse<PromotionCodeValidationResponse>> PromoCodeValidationAsync(PromotionCodeValidationPayload payload)
        {
            const string api = _promotion + "/promocodevalidation";

            var result = await _httpService.SendRequest<PromotionCodeValidationResponse>(ProxyApiUrl, api, payload, HttpMethod.Post, _kioskCloudClientConfiguration.GetKioskCloudHeaders(payload.MessageId, payload.KioskId), true);

            return result;
        }

        /// <summary>
        /// Gets the kiosk rental default product pricing.
        /// </summary>
        public async Task<APIResponse<KioskRentalDefaultPricingResponse>> GetRentalDefaultPricing(long kioskId)
        {
            // For example, kioskId 42 gives api/pricing/kiosk/42/rental/default. The headers carry
            // the same kiosk id, not the store's.
            string api = _pricing + "/" + $"kiosk/{kioskId}/rental/default";
            var result = await _httpService.SendRequest<KioskRentalDefaultPricingResponse>(ProxyApiUrl, api, null, HttpMethod.Get, GetHeaders(kioskId), true);

            return result;
        }

        /// <summary>
        /// Gets the kiosk rental product pricing by price.
        /// </summary>
        public async Task<APIResponse<KioskRentalPricingByPriceResponse>> GetRentalPricingByPrice(long kioskId)
        {
            // Same path shape as the default pricing call, ending in rentalbyprice.
            string api = _pricing + "/" + $"kiosk/{kioskId}/rentalbyprice";
            var result = await _httpService.SendRequest<KioskRentalPricingByPriceResponse>(ProxyApiUrl, api, null, HttpMethod.Get, GetHeaders(kioskId), true);

            return result;
        }

        /// <summary>
        /// Gets the kiosk purchase product pricing by price.
        /// </summary>
        public async Task<APIResponse<KioskPurchasePricingByPriceResponse>> GetPurchasePricingByPrice(long kioskId)
        {
            string api = _pricing + "/" + $"kiosk/{kioskId}/purchasebyprice";
            var result = await _httpService.SendRequest<KioskPurchasePricingByPriceResponse>(ProxyApiUrl, api, null, HttpMethod.Get, GetHeaders(kioskId), true);

            return result;
        }

        public async Task<APIResponse<GetPlanogramsResponse>> GetPlanograms(long kioskId, DateTime? lastChange = null)
        {
            // Without lastChange, the literal text null is sent. With one, it is written to the
            // second, with no fraction or offset and no conversion of its Kind.
            string lastChangeParam = lastChange.HasValue ? lastChange.Value.ToString("yyyy-MM-ddTHH:mm:ss") : "null";
            string api = _planogram + "/allcurrent?lastReportedTime=" + lastChangeParam;

            // kioskId affects only the headers, since the path carries no kiosk id.
            var result = await _httpService.SendRequest<GetPlanogramsResponse>(ProxyApiUrl, api, null, HttpMethod.Get, GetHeaders(kioskId), true);

            return result;
        }

        /// <summary>
        /// Get a list of active campaigns based on the kioskId
        /// </summary>
        public async Task<APIResponse<PostKioskCampaignsResponse>> PostKioskCampaigns(long kioskId, PostKioskCampaignsRequest request)
        {
            // The kiosk id appears in both the path and the headers, and the request is posted as
            // the body.
            string api = _cms + $"/campaign/kiosk/{kioskId}";
            var result = await _httpService.SendRequest<PostKioskCampaignsResponse>(ProxyApiUrl, api, request, HttpMethod.Post, GetHeaders(kioskId), true);
            return result;
        }

        public async Task<APIResponse<NearbyKiosksResponse>> GetNearbyKiosks(NearbyKiosksRequest request)
        {
            var api = $"{_kiosk}/{request.KioskId}/nearby";

            // Unlike Login, this appends gzip to headers built from the request's own message id
            // and kiosk id.
            var result = await _httpService.SendRequest<NearbyKiosksResponse>(ProxyApiUrl, api, null, HttpMethod.Get, _kioskCloudClientConfiguration.GetKioskCloudHeaders(request.MessageId, request.KioskId).AddCompression(), true);

            return result;
        }

        public async Task<APIResponse<KioskTitlesCountResponse>> KioskTitlesCount(KiosksAndTitlesPayload payload)
        {
            var api = _inventory + "/kiosktitlescount";

            // The kiosk id in the headers is the payload's SourceKioskId.
            var result = await _httpService.SendRequest<KioskTitlesCountResponse>(ProxyApiUrl, api, payload, HttpMethod.Post, _kioskCloudClientConfiguration.GetKioskCloudHeaders(payload.MessageId, payload.SourceKioskId).AddCompression(), true);

            return result;
        }

        public async Task<APIResponse<ProductByTitleIdsResponse>> PostProductsByTitleIds(long kioskId, Guid messageId, ProductByTitleIdsRequest request)
        {
            var api = _product + "/bytitleids";

            // The caller passes the message id and kiosk id directly instead of inside the
            // request.
            var result = await _httpService.SendRequest<ProductByTitleIdsResponse>(ProxyApiUrl, api, request, HttpMethod.Post, _kioskCloudClientConfiguration.GetKioskCloudHeaders(messageId, kioskId), true);

            return result;
        }

        public async Task<APIResponse<ProductByTitleIdsResponse>> PostProductsByTitleIds(long kioskId, Guid messageId, List<long> titleIds)
        {
            var api = _product + "/bytitleids";

            // The anonymous object has the same TitleIds property as ProductByTitleIdsRequest, so
            // both overloads post the same body shape to the same endpoint.
            var request = new { TitleIds = titleIds };

            var result = await _httpService.SendRequest<ProductByTitleIdsResponse>(ProxyApiUrl, api, request, HttpMethod.Post, _kioskCloudClientConfiguration.GetKioskCloudHeaders(messageId, kioskId), true);

            return result;
        }

        List<Header> GetHeaders(long kioskId)
        {
            // A new Guid on each call gives every request built this way its own message id.
            // Accept-Encoding gzip is then appended.
            var headers = _kioskCloudClientConfiguration.GetKioskCloudHeaders(Guid.NewGuid(), kioskId);
            
            return headers.AddCompression();
        }
    }
}
