/*
 * Handles kiosk customer-profile login, either by forwarding the request to the proxy API or by
 * building a fake response from test data. Login first calls GetUseTestData, which takes the test
 * path only when test data is enabled in configuration and the Login.LiveCall test value reads
 * false. On the live path, RBPLUS subscriptions get a tier derived from their plan ID, and a
 * response with a failing HTTP status is forced to fail and logged. On the test path, many named
 * values are read through GetTestDataValue under the ProxyServiceCustomerProfile category and
 * parsed leniently. The results are then wrapped in an OK APIResponse.
 */
using KioskClientService.API.App;
using KioskClientService.API.Services.Configuration;
using KioskClientService.API.Services.ProxyApi;
using KioskClientService.API.Services.TestData;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.CustomerProfile
{
    public class CustomerProfileService : ICustomerProfileService
    {
        /// <summary>
        /// Only TestData.TestDataEnabled is read from this configuration, and only to decide
        /// between the test path and the live path.
        /// </summary>
        private readonly IKioskConfiguration _kioskConfiguration;
        private readonly ITestDataService _testDataService;
        private readonly ILogger<CustomerProfileService> _logger;
        /// <summary>
        /// Used only on the live path of Login.
        /// </summary>
        private IProxyApi _proxyApi = null;

        public CustomerProfileService(
            IOptionsSnapshotKioskConfiguration optionsSnapshotKioskConfiguration,
            ITestDataService testDataService,
            ILogger<CustomerProfileService> logger,
            IProxyApi proxyApi)
        {
            // The options snapshot is stored through its IKioskConfiguration interface.
            _kioskConfiguration = optionsSnapshotKioskConfiguration;
            _testDataService = testDataService;
            _logger = logger;
            _proxyApi = proxyApi;
        }

        /// <summary>
        /// The TestData strings are keys looked up in the test data service under CategoryName. The
        /// subscription and plan IDs are compared against the proxy's response and are also written
        /// into the fake response.
        /// </summary>
        public class Constants
        {
            public class TestData
            {
                public const string CategoryName = "ProxyServiceCustomerProfile";

                public class Login
                {
                    public const string LiveCall = "Login.LiveCall";
                    public const string ErrorCode = "Login.ErrorCode";
                    public const string CustomerProfileNumber = "Login.CustomerProfileNumber";
                    public const string FirstName = "Login.FirstName";
                    public const string LoginEmail = "Login.LoginEmail";
                    public const string MobilePhoneNumber = "Login.MobilePhoneNumber";
                    public const string LoyaltyPointBalance = "Login.LoyaltyPointBalance";
                    public const string LoyaltyTier = "Login.LoyaltyTier";
                    public const string LoyaltyTierCounter = "Login.LoyaltyTierCounter";
                    public const string LoyaltySystemOnline = "Login.LoyaltySystemOnline";
                    public const string LoyaltyIsEnrolled = "Login.LoyaltyIsEnrolled";
                    public const string PointsExpiring = "Login.PointsExpiring";
                    public const string PointsExpirationDate = "Login.PointsExpirationDate";
                    public const string NumberOfSampleStoredPromos = "Login.NumberOfSampleStoredPromos";
                    public const string PromptForPerks = "Login.PromptForPerks";
                    public const string PromptForEarlyId = "Login.PromptForEarlyId";
                    public const string TextClubEnabled = "Login.TextClubEnabled";
                    public const string ActiveStarzSubscriptionPlanId = "Login.ActiveStarzSubscriptionPlanId";
                    public const string BraritoPlusSubscriptionPlanId = "Login.BraritoPlusSubscriptionPlanId";
                    public const string BraritoPlusSubscriptionCampaignId = "Login.BraritoPlusSubscriptionCampaignId";
                    public const string BraritoPlusSubscriptionTier = "Login.BraritoPlusSubscriptionTier";
                    public const string BraritoPlusSubscriptionEndDate = "Login.BraritoPlusSubscriptionEndDate";
                    public const string BraritoPlusSubscriptionStatus = "Login.BraritoPlusSubscriptionStatus";
                    public const string BraritoPlusFree1NightRentalAvailable = "Login.BraritoPlusFree1NightRentalAvailable";
                    public const string EligibleSubscriptionPlanIds = "Login.EligibleSubscriptionPlanIds";
                    public const string TivoQueryId = "Login.TivoQueryId";
                    public const string OfferCode = "Login.OfferCode";
                    /// <summary>
                    /// The constant's name says TitlesIdType, but the key it holds is
                    /// Login.RecommendedTitleIdType, and the key string is what gets looked up.
                    /// </summary>
                    public const string RecommendedTitlesIdType = "Login.RecommendedTitleIdType";
                    public const string RecommendedIds = "Login.RecommendedIds";
                    public const string RecommendedTags = "Login.RecommendedTags";
                }
            }

            public class SubscriptionIds
            {
                /// <summary>
                /// Login compares subscriptions against RBPLUS to choose which ones get a tier. The
                /// test path uses both IDs to tag the subscriptions it builds.
                /// </summary>
                public const string BraritoPlusSubscriptionId = "RBPLUS";
                public const string StarzSubscriptionId = "STARZ";
            }

            public class SubscriptionPlanIds
            {
                /// <summary>
                /// Only these two plan IDs map to a tier, so any other RBPLUS plan keeps whatever
                /// SubscriptionTier the proxy sent.
                /// </summary>
                public const string BraritoPlusTier1SubscriptionPlanId = "RBPLUS_OFFER_1";
                public const string BraritoPlusTier2SubscriptionPlanId = "RBPLUS_OFFER_2";
            }
        }
        /// <summary>
        /// Returns either a fully built test response or the proxy's response after tier mapping
        /// and error marking. On the live path the result is null if the proxy returns null.
        /// </summary>
        public async Task<APIResponse<CustomerProfileKioskLoginResponse>> Login(CustomerProfileLoginRequest request)
        {
            bool useTestData = await GetUseTestData(Constants.TestData.Login.LiveCall);
            APIResponse<CustomerProfileKioskLoginResponse> response = null;
            if (useTestData == true)
            {
                response = await GetTestDataLoginResponse(request);
            }
            else
            {
                response = await _proxyApi.Login(request);
                // If any level of this chain is null, tier mapping is skipped and the response
                // passes through unchanged.
                if (response?.Response?.Response?.Subscriptions?.ExistingSubscriptions != null)
                {
                    foreach(var subscription in response.Response.Response.Subscriptions.ExistingSubscriptions)
                    {
                        // Determine the subscription tier based on the subscription plan id:
                        if (subscription.SubscriptionId == Constants.SubscriptionIds.BraritoPlusSubscriptionId)
                        {
                            // For example, a subscription with SubscriptionId RBPLUS and plan
                            // RBPLUS_OFFER_2 gets the tier "Tier2". A STARZ subscription is never
                            // touched.
                            switch (subscription.SubscriptionPlanId)
                            {
                                case Constants.SubscriptionPlanIds.BraritoPlusTier1SubscriptionPlanId:
                                    subscription.SubscriptionTier = BraritoPlusSubscriptionTier.Tier1.ToString();
                                    break;
                                case Constants.SubscriptionPlanIds.BraritoPlusTier2SubscriptionPlanId:
                                    subscription.SubscriptionTier = BraritoPlusSubscriptionTier.Tier2.ToString();
                                    break;
                            }
                        }
                    }
                }

                // A failing HTTP status can still carry a body that claims success. Flipping
                // Success to false and adding KLI008 lets callers that only check the body see the
                // failure. A null response skips both the marking and the logging.
                if (response != null && response.IsSuccessStatusCode == false)
                {
                    if (response?.Response?.Success == true)
                    {
                        response.Response.Success = false;
                        response.Response.Errors.Add(new Error() { Code = "(KLI008)", Message = "ProxyService API Error" });
                    }
                    // response.Exception may be null here, for example when the failure came only
                    // from the status code.
                    _logger.LogErrorWithSource(response.Exception, "Login was unsuccessful.");
                    this.LogResponseErrors(response);
                }
            }
            return response;
        }

        /// <summary>
        /// Builds a complete login response from test-data values. Unset or unparseable values
        /// leave the matching field at its default instead of failing. The request must not be
        /// null, because its MessageId is echoed back.
        /// </summary>
        private async Task<APIResponse<CustomerProfileKioskLoginResponse>> GetTestDataLoginResponse(CustomerProfileLoginRequest request)
        {
            _logger?.LogInformation("CustomerProfileService.Login returning test data result");
            CustomerProfileKioskLoginResponse loginResponse = new CustomerProfileKioskLoginResponse()
            {
                Response = new KioskLoginResponse(),
                Errors = new List<Error>()
            };

            // A null or empty value means no error. Any other value becomes the single error
            // entry, with the value as its code.
            string errorCode = await GetTestDataValue(Constants.TestData.Login.ErrorCode);
            if (!String.IsNullOrEmpty(errorCode))
            {
                loginResponse.Errors.Add(new Error() { Code = errorCode, Message = $"error code {errorCode}" });
            }
            // Errors holds at most one entry here. So "(KLI007)" produces a successful response
            // that still lists that error, while any other code makes Success false.
            loginResponse.Success = loginResponse.Errors.Count == 0 || errorCode == "(KLI007)";
            loginResponse.MessageId = request.MessageId;

            // These strings are copied as they are, so a key with no value gives a null field.
            loginResponse.Response.Customer = new KioskCustomer
            {
                CPN = await GetTestDataValue(Constants.TestData.Login.CustomerProfileNumber),
                FirstName = await GetTestDataValue(Constants.TestData.Login.FirstName),
                LoginEmail = await GetTestDataValue(Constants.TestData.Login.LoginEmail),
                MobilePhoneNumber = await GetTestDataValue(Constants.TestData.Login.MobilePhoneNumber),
            };

            string testValue = await GetTestDataValue(Constants.TestData.Login.PromptForPerks);
            // bool.TryParse accepts only "true" or "false", ignoring case. Anything else,
            // including null, leaves the flag at its default.
            if (bool.TryParse(testValue, out bool promptForPerks))
            {
                loginResponse.Response.Customer.PromptForPerks = promptForPerks;
            }

            testValue = await GetTestDataValue(Constants.TestData.Login.PromptForEarlyId);
            if (bool.TryParse(testValue, out bool promptForEarlyId))
            {
                loginResponse.Response.Customer.PromptForEarlyId = promptForEarlyId;
            }

            testValue = await GetTestDataValue(Constants.TestData.Login.TextClubEnabled);
            if (bool.TryParse(testValue, out bool textClubEnabled))
            {
                loginResponse.Response.Customer.TextClubEnabled = textClubEnabled;
            }

            // For example, a value of 4 adds UDVD01 (expires tomorrow), UBLU01 (expires today),
            // UDVD2 (expires in 14 days) and UDVD3 (expires in 21 days). A value of zero, a
            // negative value or an unparseable value adds none. PromoCodes is only created inside
            // AddStoredPromo.
            testValue = await GetTestDataValue(Constants.TestData.Login.NumberOfSampleStoredPromos);
            if (int.TryParse(testValue, out var numberOfSampleStoredPromos))
            {
                if (numberOfSampleStoredPromos > 0)
                {
                    AddStoredPromo(loginResponse.Response, new KioskStoredPromoCode()
                    {
                        Code = "UDVD01",
                        CampaignName = "First Night DVD Rental",
                        ExpirationDate = DateTime.Today.AddDays(1)
                    });
                }
                if (numberOfSampleStoredPromos > 1)
                {
                    AddStoredPromo(loginResponse.Response, new KioskStoredPromoCode()
                    {
                        Code = "UBLU01",
                        CampaignName = "First Night Blu-Ray Rental",
                        ExpirationDate = DateTime.Today.AddDays(0)
                    });
                }
                if (numberOfSampleStoredPromos > 2)
                {
                    // The loop starts at 2, so the generated codes continue after the two fixed
                    // ones and each later code expires 7 days further out.
                    for (int i = 2; i < numberOfSampleStoredPromos; i++)
                    {
                        AddStoredPromo(loginResponse.Response, new KioskStoredPromoCode()
                        {
                            Code = $"UDVD{i}",
                            CampaignName = $"First Night DVD Rental ({i})",
                            ExpirationDate = DateTime.Today.AddDays(7 * i)
                        });
                    }
                }
            }

            // Both lists are always created, so consumers of test data see empty lists rather than
            // nulls when no subscriptions are configured.
            loginResponse.Response.Subscriptions = new KioskSubscriptions
            {
                EligibleSubscriptionPlanIds = new List<string>(),
                ExistingSubscriptions = new List<KioskSubscription>()
            };
            string testEligibleSubscriptionPlanValues = await GetTestDataValue(Constants.TestData.Login.EligibleSubscriptionPlanIds);
            if (!String.IsNullOrEmpty(testEligibleSubscriptionPlanValues))
            {
                // The split does no trimming, so "A, B" yields "A" and " B".
                var planValues = testEligibleSubscriptionPlanValues.Split(',');
                loginResponse.Response.Subscriptions.EligibleSubscriptionPlanIds.AddRange(planValues);
            }
            // The Starz entry sets only status, plan ID and subscription ID, with status always
            // Active.
            string starzSubscriptionPlanId = await GetTestDataValue(Constants.TestData.Login.ActiveStarzSubscriptionPlanId);
            if (!String.IsNullOrEmpty(starzSubscriptionPlanId))
            {
                loginResponse.Response.Subscriptions.ExistingSubscriptions.Add(new KioskSubscription()
                {
                    status = CustomerSubscriptionPlanStatus.Active,
                    SubscriptionPlanId = starzSubscriptionPlanId,
                    SubscriptionId = Constants.SubscriptionIds.StarzSubscriptionId
                });
            }
            // The other RBPLUS keys are read only when a plan ID is configured. Without one, there
            // is no RBPLUS subscription and there are no RBPLUS promo codes.
            string braritoPlusSubscriptionPlanId = await GetTestDataValue(Constants.TestData.Login.BraritoPlusSubscriptionPlanId);
            if (!String.IsNullOrEmpty(braritoPlusSubscriptionPlanId))
            {
                string braritoPlusSubscriptionCampaignId = await GetTestDataValue(Constants.TestData.Login.BraritoPlusSubscriptionCampaignId);
                string braritoPlusSubscriptionTier = await GetTestDataValue(Constants.TestData.Login.BraritoPlusSubscriptionTier);
                string braritoPlusSubscriptionEndDateValue = await GetTestDataValue(Constants.TestData.Login.BraritoPlusSubscriptionEndDate);

                // A missing or unparseable end date falls back to 200 days after the current local
                // time.
                DateTime braritoPlusSubscriptionEndDate = DateTime.Now.AddDays(200); // default 200 days from now
                if (DateTime.TryParse(braritoPlusSubscriptionEndDateValue, out var braritoPlusSubscriptionEndDateOut))
                {
                    braritoPlusSubscriptionEndDate = braritoPlusSubscriptionEndDateOut;
                }
                CustomerSubscriptionPlanStatus customerSubscriptionPlanStatus = CustomerSubscriptionPlanStatus.Active;
                var customerSubscriptionPlanStatusValue = await GetTestDataValue(Constants.TestData.Login.BraritoPlusSubscriptionStatus);
                // A missing or unrecognised name keeps Active. Enum.TryParse also accepts a
                // numeric string as the underlying value.
                if (Enum.TryParse(typeof(CustomerSubscriptionPlanStatus), customerSubscriptionPlanStatusValue, out var obj))
                {
                    customerSubscriptionPlanStatus = (CustomerSubscriptionPlanStatus)obj;
                }

                // Unlike the live path, the tier here is taken directly from test data and is not
                // derived from the plan ID.
                loginResponse.Response.Subscriptions.ExistingSubscriptions.Add(new KioskSubscription()
                {
                    status = customerSubscriptionPlanStatus,
                    SubscriptionPlanId = braritoPlusSubscriptionPlanId,
                    SubscriptionId = Constants.SubscriptionIds.BraritoPlusSubscriptionId,
                    CampaignId = braritoPlusSubscriptionCampaignId,
                    EndDate = braritoPlusSubscriptionEndDate,
                    SubscriptionTier = braritoPlusSubscriptionTier,
                });

                string braritoPlusFree1NightRentalAvailableValue = await GetTestDataValue(Constants.TestData.Login.BraritoPlusFree1NightRentalAvailable);
                bool braritoPlusFree1NightRentalAvailable = false;
                // An unparseable or missing value leaves the flag false, so no RBPLUS promo codes
                // are added.
                bool.TryParse(braritoPlusFree1NightRentalAvailableValue, out braritoPlusFree1NightRentalAvailable);
                if (braritoPlusFree1NightRentalAvailable == true)
                {
                    // Any tier other than exactly the Tier1 name, including an empty or missing
                    // tier, gets the second campaign name and ID.
                    var tvnCampaignName = braritoPlusSubscriptionTier == BraritoPlusSubscriptionTier.Tier1.ToString()
                        ? "RBPLUS 9.99"
                        : "RBPLUS 19.99";
                    int tvnCampaignId = braritoPlusSubscriptionTier == BraritoPlusSubscriptionTier.Tier1.ToString()
                        ? 9979
                        : 9981;

                    var today = DateTime.Now;
                    var firstOfMonth = new DateTime(today.Year, today.Month, 1);
                    // The first of next month minus one day gives the last day of the current
                    // month.
                    var lastOfMonth = firstOfMonth.AddMonths(1).AddDays(-1);
                    // Enum ToString returns the member name, so the literal "Tier1" matches the
                    // comparisons above. AddMonths keeps the day number, clamped to the target
                    // month's length, so the shifted value may fall short of that month's last
                    // day: a 30 shifted into a 31-day month stays 30.
                    var braritoPlusStoredCodeExpirationDate = braritoPlusSubscriptionTier == "Tier1" ? lastOfMonth : lastOfMonth.AddMonths(11);

                    // Tier1 gets one code, RBPLUS0. Any other tier gets 24 codes, RBPLUS0 through
                    // RBPLUS23.
                    var braritoPlusStoredCodeCount = braritoPlusSubscriptionTier == BraritoPlusSubscriptionTier.Tier1.ToString() ? 1 : 24;
                    for (var i = 0; i < braritoPlusStoredCodeCount; i++)
                    {
                        AddStoredPromo(loginResponse.Response, new KioskStoredPromoCode()
                        {
                            Code = $"{Constants.SubscriptionIds.BraritoPlusSubscriptionId}{i}",
                            CampaignId = tvnCampaignId,
                            CampaignName = tvnCampaignName,
                            ExpirationDate = braritoPlusStoredCodeExpirationDate
                        });
                    }
                }
            }
            // Loyalty is always created. Each field below changes only when its value parses,
            // except CurrentTier, which is copied as it is.
            loginResponse.Response.Loyalty = new KioskLoyalty();
            testValue = await GetTestDataValue(Constants.TestData.Login.LoyaltyIsEnrolled);
            if (bool.TryParse(testValue, out bool loyaltyIsEnrolled))
            {
                loginResponse.Response.Loyalty.IsEnrolled = loyaltyIsEnrolled;
            }

            testValue = await GetTestDataValue(Constants.TestData.Login.LoyaltySystemOnline);
            if (bool.TryParse(testValue, out bool loyaltySystemOnline))
            {
                loginResponse.Response.Loyalty.LoyaltySystemOnline = loyaltySystemOnline;
            }

            testValue = await GetTestDataValue(Constants.TestData.Login.LoyaltyPointBalance);
            if (int.TryParse(testValue, out var loyaltyPointBalance))
            {
                loginResponse.Response.Loyalty.PointBalance = loyaltyPointBalance;
            }

            loginResponse.Response.Loyalty.CurrentTier = await GetTestDataValue(Constants.TestData.Login.LoyaltyTier);

            testValue = await GetTestDataValue(Constants.TestData.Login.LoyaltyTierCounter);
            if (int.TryParse(testValue, out var loyaltyTierCounter))
            {
                loginResponse.Response.Loyalty.CurrentTierCounter = loyaltyTierCounter;
            }

            testValue = await GetTestDataValue(Constants.TestData.Login.PointsExpiring);
            if (int.TryParse(testValue, out var pointsExpiring))
            {
                loginResponse.Response.Loyalty.PointsExpiring = pointsExpiring;
            }

            testValue = await GetTestDataValue(Constants.TestData.Login.PointsExpirationDate);
            // DateTime.TryParse uses the current culture, so the accepted date formats depend on
            // the host's culture settings.
            if (DateTime.TryParse(testValue, out DateTime pointsExpirationDate))
            {
                loginResponse.Response.Loyalty.PointsExpirationDate = pointsExpirationDate;
            }

            loginResponse.Response.Recommendations = new KioskRecommendedTitles();
            loginResponse.Response.Recommendations.QueryId = await GetTestDataValue(Constants.TestData.Login.TivoQueryId);
            loginResponse.Response.Recommendations.OfferCode = await GetTestDataValue(Constants.TestData.Login.OfferCode);
            loginResponse.Response.Recommendations.Products = new List<KioskTitleInfo>();
            // This single type is applied to every recommended product.
            string recommendedTitleIdType = await GetTestDataValue(Constants.TestData.Login.RecommendedTitlesIdType);

            var testTags = await GetTestDataValue(Constants.TestData.Login.RecommendedTags);
            List<string> tagList = new List<string>();
            if (!string.IsNullOrEmpty(testTags))
            {
                // Tags are written as bracketed groups, one per ID. For example, "[a, b][c]" loses
                // its spaces and "[" to become "a,b]c]", and splitting on "]" gives "a,b", "c" and
                // a trailing empty entry.
                tagList = testTags.Replace(" ", null).Replace("[", null).Split(']')?.ToList();
            }
            string recommendedIds = await GetTestDataValue(Constants.TestData.Login.RecommendedIds);
            if (!String.IsNullOrEmpty(recommendedIds))
            {
                // Spaces are removed before splitting, so "1, 2,3" yields "1", "2" and "3".
                // Product i pairs with tag group i.
                var idList = recommendedIds.Replace(" ", null).Split(',')?.ToList();
                for (int i = 0; i < idList.Count; i++)
                {
                    // An ID with no matching tag group, or an empty group, gets an empty tag list
                    // instead of null.
                    string testTagsByIndex = tagList.Count > i? tagList[i] : null;
                    if (!string.IsNullOrEmpty(testTagsByIndex))
                    {
                        List<string> testTagList = testTagsByIndex.Split(',')?.ToList();
                        loginResponse.Response.Recommendations.Products.Add(new KioskTitleInfo() { Id = idList[i], Type = recommendedTitleIdType, Tags = testTagList });
                    }
                    else
                    {
                        loginResponse.Response.Recommendations.Products.Add(new KioskTitleInfo() { Id = idList[i], Type = recommendedTitleIdType, Tags = new List<string>() });
                    }
                }
            }
            // The status is set to OK explicitly, so the fake response looks like a successful
            // HTTP call whatever errors it carries.
            APIResponse<CustomerProfileKioskLoginResponse> result = new APIResponse<CustomerProfileKioskLoginResponse>(null, _logger);
            result.Response = loginResponse;
            result.StatusCode = System.Net.HttpStatusCode.OK;
            return result;
        }


        /// <summary>
        /// Creates PromoCodes on first use. A null response or a null promo is silently ignored.
        /// </summary>
        private void AddStoredPromo(KioskLoginResponse response, KioskStoredPromoCode kioskStoredPromoCode)
        {
            if (response != null)
            {
                if (response.PromoCodes == null)
                {
                    response.PromoCodes = new List<KioskStoredPromoCode>();
                }
                if (kioskStoredPromoCode != null)
                {
                    response.PromoCodes.Add(kioskStoredPromoCode);
                }
            }
        }

        /// <summary>
        /// Returns null when the service returns no response or the response has no value. Callers
        /// treat null as "not configured".
        /// </summary>
        private async Task<string> GetTestDataValue(string propertyName)
        {
            ReadTestDataResponse testDataResponse = await _testDataService?.ReadTestDataValueAsync(Constants.TestData.CategoryName, propertyName);
            string setting = testDataResponse?.PropertyValue;
            return setting;
        }

        // Get the use test data setting and value for the specified call.
        private async Task<bool> GetUseTestData(string liveCallPropertyName)
        {
            // This returns true only when test data is enabled, the LiveCall read succeeds, and
            // its value is exactly false. A disabled setting, a failed read, a null value or true
            // all choose the live call.
            bool result = false;
            if (_kioskConfiguration?.TestData?.TestDataEnabled == true)
            {
                ReadTestDataResponse liveCallResponse = await _testDataService?.ReadTestDataValueAsync(Constants.TestData.CategoryName, liveCallPropertyName);
                if (liveCallResponse?.Success == true)
                {
                    var shouldMakeLiveCall = liveCallResponse.GetPropertyValue<bool?>();
                    // A null bool? does not equal false, so an absent or unparseable value falls
                    // through to the live call.
                    if (shouldMakeLiveCall == false)
                    {
                        result = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Logs each entry in response.Errors as its own error line. A null or empty list logs
        /// nothing.
        /// </summary>
        private void LogResponseErrors<T>(APIResponse<T> response)
        {
            if (response.Errors != null && response.Errors.Count > 0)
            {
                foreach (var error in response.Errors)
                {
                    _logger.LogErrorWithSource("Error code " + error.Code + " message " + error.Message, "LogResponseErrors");
                }
            }
        }

        
    }
}
