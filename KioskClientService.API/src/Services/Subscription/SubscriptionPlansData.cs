/*
 * Cached snapshot of subscription plans and promo campaigns, together with the plan settings in
 * force when they were fetched. Each CopyFrom overload replaces one list from a proxy response.
 * RemoveNonActive trims the plans to those in effect now.
 */
using System;
using KioskClientService.API.Services.App;
using KioskClientService.API.Services.ProxyApi;
using System.Collections.Generic;

namespace KioskClientService.API.Services.Subscription
{
    //Data structure stored in persistent cache
    public class SubscriptionPlansData : IPersistentData
    {
        public bool Active { get; set; }
        public List<SubscriptionPlan> SubscriptionPlans { get; set; } = new List<SubscriptionPlan>();
        public List<BraritoPlusPromoCampaign> BraritoPlusPromoCampaigns { get; set; } = new List<BraritoPlusPromoCampaign>();
        public string BrowseStarzSubscriptionPlan { get; set; }
        public string MyBagStarzSubscriptionPlan { get; set; }


        public void CopyFrom(GetProxySubscriptionPlanResponse p)
        {
            // Clearing first means a null response or null list leaves an empty list instead of
            // the old plans.
            this.SubscriptionPlans.Clear();
            if (p == null || p.SubscriptionPlans == null)
                return;
            p.SubscriptionPlans.ForEach(s => this.SubscriptionPlans.Add(s));
        }

        public void CopyFrom(GetProxyBraritoPlusPromoCampaignsResponse p)
        {
            this.BraritoPlusPromoCampaigns.Clear();
            if (p == null || p.BraritoPlusPromoCampaigns == null)
                return;
            p.BraritoPlusPromoCampaigns.ForEach(s => this.BraritoPlusPromoCampaigns.Add(s));
        }

        /// <summary>
        /// Keeps a plan only when start &lt;= now &lt; end, so a plan whose end equals now is
        /// dropped. The list is rebuilt in place, so its reference stays the same.
        /// </summary>
        public void RemoveNonActive()
        {
            List<SubscriptionPlan> activeList = new List<SubscriptionPlan>();
            DateTime dt = DateTime.Now;
            this.SubscriptionPlans.ForEach(plan =>
            {
                if (plan.EffectiveStartDate <= dt && plan.EffectiveEndDate > dt)
                    activeList.Add(plan);
            });
            this.SubscriptionPlans.Clear();
            activeList.ForEach(plan => this.SubscriptionPlans.Add(plan));
        }

    }
}
