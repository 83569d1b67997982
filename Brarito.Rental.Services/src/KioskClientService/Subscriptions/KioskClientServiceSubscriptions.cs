/*
 * Fetches subscription plans from the subscription API and returns them as an ISubscriptionPlans
 * model, or null when the call fails. The raw GetSubscriptionPlanResponse is passed to the
 * SubscriptionPlans constructor, which builds the products and copies the campaigns. If the
 * resulting campaign list is empty, four fixed campaigns are appended, two for each tier.
 * BraritoPlusPromoCampaign serves both as the deserialized campaign type and as the type of those
 * added entries.
 */
using System;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Model.DataService;

namespace Brarito.Rental.Services.KioskClientService.Subscriptions
{
    public class KioskClientServiceSubscriptions : BaseKioskClientService, Model.KioskClientService.Subscriptions.IKioskClientServiceSubscriptions
    {
        #region constructors

        private const string _apiPath = "api/subscription";
        #endregion
        #region IKioskClientServiceSubscriptions implementation

        public Model.KioskClientService.Subscriptions.ISubscriptionPlans GetSubscriptionPlans()
        {
            Model.KioskClientService.Subscriptions.ISubscriptionPlans retval = null;
            // Same 20000 timeout as the installer calls. The wrapper is kept rather than only its
            // Response, so it can be logged in full.
            var resultWrapper = ExecuteWebRequest<GetSubscriptionPlanResponse>(new Uri($"{KioskClientServiceBaseUrl}/{_apiPath}/plans"), method: "GET", timeout: 20000);
            LogResponse(nameof(KioskClientServiceSubscriptions) + ".GetSubscriptionPlans", resultWrapper);
            // A null wrapper, a null Response or Success being false all leave retval null, so
            // callers must handle a null result.
            if ( resultWrapper?.Response?.Success == true )
            {
                retval = new SubscriptionPlans(resultWrapper.Response);
                // Logs the response exactly as received, before any fallback campaigns are added.
                LogHelper.Instance.Log("GetSubscriptionPlanResponse: " + resultWrapper.Response.ToJson());

                // hard code in Brarito+ data if the web service didn't specify them
                if ((retval != null) && (retval.BraritoPlusPromoCampaigns != null) && (retval.BraritoPlusPromoCampaigns.Count == 0))
                {
                    // Runs both when the response listed no campaigns and when it omitted the
                    // list, because SubscriptionPlans starts with an empty list and copies nothing
                    // from a null one.
                    retval.BraritoPlusPromoCampaigns.Add(new BraritoPlusPromoCampaign { PromoCampaignId = 9979, Tier = Model.KioskClientService.Subscriptions.BraritoPlusSubscriptionTier.Tier1 });
                    retval.BraritoPlusPromoCampaigns.Add(new BraritoPlusPromoCampaign { PromoCampaignId = 16377, Tier = Model.KioskClientService.Subscriptions.BraritoPlusSubscriptionTier.Tier1 });
                    retval.BraritoPlusPromoCampaigns.Add(new BraritoPlusPromoCampaign { PromoCampaignId = 9981, Tier = Model.KioskClientService.Subscriptions.BraritoPlusSubscriptionTier.Tier2 });
                    retval.BraritoPlusPromoCampaigns.Add(new BraritoPlusPromoCampaign { PromoCampaignId = 16378, Tier = Model.KioskClientService.Subscriptions.BraritoPlusSubscriptionTier.Tier2 });
                    // The log line shows the list after the four additions.
                    LogHelper.Instance.Log("BraritoPlusPromoCampaigns.Count=0, added: " + retval.BraritoPlusPromoCampaigns.ToJson());
                }
            }
            return retval;
        }

        #endregion
    }

    /// <summary>
    /// Pairs a promo campaign id with a subscription tier. Instances come from JSON through
    /// GetSubscriptionPlanResponse or from the fallback entries above.
    /// </summary>
    public class BraritoPlusPromoCampaign: Model.KioskClientService.Subscriptions.IBraritoPlusPromoCampaign
    {
        /// <summary>
        /// get or set the promo campaign id
        /// </summary>
        public int PromoCampaignId { get; set; }

        /// <summary>
        /// get or set the subscription tier
        /// </summary>
        public Model.KioskClientService.Subscriptions.BraritoPlusSubscriptionTier Tier { get; set; }

    }
}
