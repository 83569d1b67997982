/*
 * Serves the kiosk's subscription plans and lets callers refresh or clear them through the
 * subscription service. The plans endpoint fetches plan data, removes inactive entries and copies
 * the result into a response. Then, if configuration enables test data and the stored LiveCall
 * flag is false, it overrides the two plan fields with values read from the test data store. The
 * refresh and delete endpoints only forward to the service and reply 200 with no body.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using KioskClientService.API.App;
using KioskClientService.API.Services.Configuration;
using KioskClientService.API.Services.Subscription;
using KioskClientService.API.Services.TestData;

namespace KioskClientService.API.Controllers
{
    [ApiController]
    [Route("api/subscription")]
    public class SubscriptionController : ControllerBase
    {
        #region constructor

        public SubscriptionController(
            IOptionsSnapshotKioskConfiguration optionsSnapshotKioskConfiguration,
            ITestDataService testDataService,
            Services.Subscription.ISubscriptionService subscriptionService)
        {
            _subscriptionService = subscriptionService;
            _kioskConfiguration = optionsSnapshotKioskConfiguration;
            _testDataService = testDataService;
        }

        #endregion

        #region class members

        private readonly Services.Subscription.ISubscriptionService _subscriptionService;
        private readonly IKioskConfiguration _kioskConfiguration;
        private readonly ITestDataService _testDataService;

        #endregion

        #region constants

        /// <summary>
        /// These are key names for the test data store. Every lookup in this controller uses the
        /// ProxyServiceSubscriptions category with one of the GetSubscriptionPlans property names.
        /// </summary>
        private class Constants
        {
            public class TestData
            {
                public const string CategoryName = "ProxyServiceSubscriptions";

                public class GetSubscriptionPlans
                {
                    public const string LiveCall = "GetSubscriptionPlans.LiveCall";
                    public const string BrowseStarzSubscriptionPlan = "GetSubscriptionPlans.BrowseStarzSubscriptionPlan";
                    public const string MyBagStarzSubscriptionPlan = "GetSubscriptionPlans.MyBagStarzSubscriptionPlan";
                }
            }
        }

        #endregion

        #region endpoints

        [HttpGet("plans")]
        [ProducesResponseType(typeof(GetSubscriptionPlanResponse), 200)]
        [ProducesResponseType(404)]
        public async Task<ActionResult<GetSubscriptionPlanResponse>> GetSubscriptionPlans()
        {
            var data = await _subscriptionService
                .GetSubscriptionPlanData();

            // Only a null result becomes 404; any other result goes on to filtering and copying.
            if (data == null)
            {
                return NotFound();
            }

            // Inactive plans are removed from the data before CopyFrom, so the response is built
            // from active plans only.
            data.RemoveNonActive();

            var response = new GetSubscriptionPlanResponse();
            response.CopyFrom(data);

            var useTestData = await GetUseTestData(Constants.TestData.GetSubscriptionPlans.LiveCall);
            // Each test value replaces its field only when it is non-empty, so a missing or empty
            // entry leaves the live value from the service in place.
            if (useTestData == true)
            {
                var browseStarzSubscriptionPlan = (await _testDataService?.ReadTestDataValueAsync(Constants.TestData.CategoryName, Constants.TestData.GetSubscriptionPlans.BrowseStarzSubscriptionPlan))?.PropertyValue;
                var myBagStarzSubscriptionPlan = (await _testDataService?.ReadTestDataValueAsync(Constants.TestData.CategoryName, Constants.TestData.GetSubscriptionPlans.MyBagStarzSubscriptionPlan))?.PropertyValue;

                if (!string.IsNullOrEmpty(browseStarzSubscriptionPlan))
                {
                    response.BrowseStarzSubscriptionPlan = browseStarzSubscriptionPlan;
                }

                if (!string.IsNullOrEmpty(myBagStarzSubscriptionPlan))
                {
                    response.MyBagStarzSubscriptionPlan = myBagStarzSubscriptionPlan;
                }
            }

            return response.ToObjectResult();
        }

        /// <summary>
        /// Returns true only when configuration enables test data, the read of the given LiveCall
        /// property succeeds, and the stored value is exactly false. For example, test data enabled
        /// with LiveCall stored as false gives true. LiveCall stored as true, left unset (null), or
        /// a failed read gives false, so live data is the default.
        /// </summary>
        private async Task<bool> GetUseTestData(string liveCallPropertyName)
        {
            var result = false;

            if (_kioskConfiguration?.TestData?.TestDataEnabled == true)
            {
                var testDataResponse = await _testDataService?.ReadTestDataValueAsync(Constants.TestData.CategoryName, liveCallPropertyName);
                if (testDataResponse?.Success == true)
                {
                    var liveCall = testDataResponse.GetPropertyValue<bool?>();
                    if (liveCall == false)
                    {
                        result = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Asks the service to rebuild the subscription plans unconditionally.
        /// </summary>
        [HttpPost("plans/refresh")]
        [ProducesResponseType(200)]
        public async Task<ActionResult<BaseResponse>> RefreshSortOrder()
        {
            await _subscriptionService.RefreshSubscriptionPlans();

            return Ok();
        }

        /// <summary>
        /// Unlike plans/refresh, this lets the service decide whether a refresh is due.
        /// </summary>
        [HttpPost("plans/refreshifneeded")]
        [ProducesResponseType(200)]
        public async Task<ActionResult<BaseResponse>> RefreshSortOrderIfNeeded()
        {
            await _subscriptionService.RefreshIfNeeded();

            return Ok();
        }

        /// <summary>
        /// Clears the plans held by the service and replies 200 with no body.
        /// </summary>
        [HttpDelete("plans")]
        [ProducesResponseType(200)]
        public ActionResult<BaseResponse> DeleteSortOrder()
        {
            _subscriptionService.DeleteSubscriptionPlans();

            return Ok();
        }

        #endregion
    }
}
