/*
 * Validates promotion codes through the proxy API or, when the test data switch is on, against
 * configured test promo codes. The constructor fetches the test data helper once, for the
 * promotion category and its live-call key, and every validation asks that helper whether to use
 * test data. The string overload builds a payload from the store's kiosk id and a new message id,
 * then follows the same path as the payload overload. Test responses imitate server outcomes: a
 * configured communication failure gives 500, an unknown code gives CodeNotValid with 400, and
 * only a Valid entry gives 200.
 */
using KioskClientService.API.App;
using KioskClientService.API.Models;
using KioskClientService.API.Services.ProxyApi;
using KioskClientService.API.Services.TestData;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.Promotion
{
    public class PromotionService : IPromotionService
    {
        private readonly ILogger<IPromotionService> _logger;
        private readonly ITestDataService _testDataService;
        private readonly ITestDataHelper _testDataHelper;
        private readonly IStoreService _store;
        private readonly IProxyApi _proxyApi;

        public PromotionService(ILogger<IPromotionService> logger,
            ITestDataService testDataService,
            IStoreService store,
            IProxyApi proxyApi)
        {
            _logger = logger;
            _testDataService = testDataService;
            // Resolved once per service instance, so this helper is bound to this category and the
            // LiveCall key for the instance's whole lifetime.
            _testDataHelper = _testDataService.GetTestDataHelper(Constants.TestData.CategoryName,
                Constants.TestData.PromotionService.LiveCall);
            _store = store;
            _proxyApi = proxyApi;
        }

        public async Task<APIResponse<PromotionCodeValidationResponse>> ValidatePromotionCode(PromotionCodeValidationPayload payload)
        {
            _logger.LogInfoWithSource(
                $"Making Promotion Code Validation call to Proxy Service api");

            // Checked on every call, before any proxy request is made.
            var useTestData = await _testDataHelper.GetUseTestData();

            if (useTestData)
            {
                return await GetTestDataPromotionCodeValidationResponse(payload);
            }

            // The proxy API's response is returned as is, including its status code and body.
            var apiResponse = await _proxyApi.PromoCodeValidationAsync(payload);

            return apiResponse;
        }

        public async Task<APIResponse<PromotionCodeValidationResponse>> ValidatePromotionCode(string code)
        {
            // KioskId comes from the store service and MessageId is new on each call, so two
            // validations of the same code carry different message ids.
            var payload = new PromotionCodeValidationPayload
            {
                Code = code,
                KioskId = _store.KioskId,
                MessageId = Guid.NewGuid()
            };

            return await ValidatePromotionCode(payload);
        }

        /// <summary>
        /// Builds a fake APIResponse: a 500 with no body when a communication failure is
        /// configured; otherwise it looks the code up among the configured test codes and reports
        /// that entry's outcome.
        /// </summary>
        private async Task<APIResponse<PromotionCodeValidationResponse>> GetTestDataPromotionCodeValidationResponse(PromotionCodeValidationPayload payload)
        {
            var response = new APIResponse<PromotionCodeValidationResponse>(null, _logger);
            var response2 = new PromotionCodeValidationResponse();
            var communicationsError = await _testDataHelper.GetTestDataValue(Constants.TestData.PromotionService.CommunicationFailure, false);
            if (communicationsError)
            {
                response.StatusCode = HttpStatusCode.InternalServerError;
                return response;
            }

            var testPromoCodes = new List<TestPromoCode>();
            // The setting holds a JSON array of TestPromoCode objects; with null passed as the
            // default and nothing configured, the empty list above stays in place.
            var testPromoCodesStr = await _testDataHelper.GetTestDataValue(Constants.TestData.PromotionService.TestPromoCodes, null as string);
            if (!string.IsNullOrEmpty(testPromoCodesStr))
            {
                try
                {
                    // Malformed JSON is swallowed, which leaves the empty list, so every code
                    // falls through to CodeNotValid; a JSON literal null yields a null list, and
                    // the null-conditional lookup below also handles that.
                    testPromoCodes = JsonConvert.DeserializeObject<List<TestPromoCode>>(testPromoCodesStr);
                }
                catch
                {
                }
            }

            // Matching is exact and case-sensitive, and the first entry wins when codes repeat; if
            // nothing matches, the fallback has Amount 0 and CodeNotValid. Example: with only
            // "SAVE5" configured as Valid, the code "save5" gets the fallback and a 400.
            var testData = testPromoCodes?.FirstOrDefault(x => x.PromoCode == payload.Code) ?? new TestPromoCode()
            {
                PromotionValidationResponse = PromotionValidationResponse.CodeNotValid
            };

            // Only an entry whose outcome is Valid counts as success; every other outcome,
            // including the fallback, ends as a 400 below.
            var isSuccess = testData?.PromotionValidationResponse == PromotionValidationResponse.Valid;
            if (testData != null)
            {
                response2.Amount = testData.Amount;
                // ToString gives the enum member's name for defined values, since the response
                // field is a string.
                response2.PromotionIntentCode = testData.PromotionIntentCode.ToString();
                // TestPromoCode has no field for this, so test responses always allow the full
                // discount.
                response2.AllowFullDiscount = true;
                // Error gets the code that ResponseCodeAttribute maps to the outcome, and it is
                // set for Valid outcomes too.
                response2.Error = ResponseCodeAttribute.GetCodeFromEnum<PromotionValidationResponse>(testData.PromotionValidationResponse);

            }

            response.Response = response2;
            // The body is filled in for both 200 and 400; only the communication failure path
            // above leaves it empty.
            response.StatusCode = isSuccess ? HttpStatusCode.OK : HttpStatusCode.BadRequest;
            return response;
        }


        /// <summary>
        /// Keys for the test data store: one category name plus per-setting keys that start with
        /// PromotionService.
        /// </summary>
        private static class Constants
        {
            public class TestData
            {
                public const string CategoryName = "ProxyServicePromotionService";

                public class PromotionService
                {
                    public const string LiveCall = "PromotionService.LiveCall";
                    public const string CommunicationFailure = "PromotionService.CommunicationFailure";
                    public const string TestPromoCodes = "PromotionService.TestPromoCodes";
                }
            }
        }

        /// <summary>
        /// Shape of each element in the TestPromoCodes JSON setting; an Amount left out of the JSON
        /// stays 0.
        /// </summary>
        public class TestPromoCode
        {
            public string PromoCode { get; set; }
            public decimal Amount { get; set; }
            public Transaction.PromotionIntentCode PromotionIntentCode { get; set; }
            public PromotionValidationResponse PromotionValidationResponse { get; set; }
        }
    }

    /// <summary>
    /// Extension methods used to add PromotionService dependency
    /// </summary>
    public static class PromotionServiceExtensions
    {
        /// <summary>
        /// Extension method to add PromotionService as a scoped service.
        /// </summary>
        /// <param name="services">IServiceCollection for a service provider.</param>
        /// <returns>The injected service.</returns>
        public static IServiceCollection AddPromotionService(this IServiceCollection services)
        {
            // Each scope builds its own instance, so the test data helper lookup in the
            // constructor runs once per scope.
            return services.AddScoped<IPromotionService, PromotionService>();
        }
    }
}
