/*
 * Wraps subscription plan data in a successful 200 response. CopyFrom fills it from a
 * SubscriptionPlansData instance, and Scrub gives a short summary of the active flag and the plan
 * count.
 */
using KioskClientService.API.App;
using System.Collections.Generic;

namespace KioskClientService.API.Services.Subscription
{
    public class GetSubscriptionPlanResponse : BaseResponse, IMessageScrub
    {
        public GetSubscriptionPlanResponse() : base(200)
        {
            Success = true;
        }
        public bool Active { get; set; }
        public string BrowseStarzSubscriptionPlan { get; set; }
        public string MyBagStarzSubscriptionPlan { get; set; }
        public List<KioskClientService.API.Services.ProxyApi.SubscriptionPlan> SubscriptionPlans { get; } = new List<KioskClientService.API.Services.ProxyApi.SubscriptionPlan>();
        public List<KioskClientService.API.Services.ProxyApi.BraritoPlusPromoCampaign> BraritoPlusPromoCampaigns { get; } = new List<KioskClientService.API.Services.ProxyApi.BraritoPlusPromoCampaign>();

        public override object Scrub()
        {
            return $"Active: {Active}, SubscriptionCount: {SubscriptionPlans?.Count}";
        }

        /// <summary>
        /// Empties the plan list first, so calling it twice does not double the plans. When the
        /// source or its plan list is null, it stops there and the other properties keep their
        /// values. Promo campaigns are added to whatever the campaign list already holds.
        /// </summary>
        public void CopyFrom(SubscriptionPlansData p)
        {
            SubscriptionPlans.Clear();

            if (p == null || p.SubscriptionPlans == null)
                return;

            Active = p.Active;
            BrowseStarzSubscriptionPlan = p.BrowseStarzSubscriptionPlan;
            MyBagStarzSubscriptionPlan = p.MyBagStarzSubscriptionPlan;

            p.SubscriptionPlans.ForEach(s => SubscriptionPlans.Add(s));
            if (p?.BraritoPlusPromoCampaigns != null)
            {
                p.BraritoPlusPromoCampaigns.ForEach(r => BraritoPlusPromoCampaigns.Add(r));
            }
        }
    }
}
