/*
 * Subscription eligibility of a customer: the plan ids they may join and the subscriptions they
 * already hold, each with its benefit usage counts.
 */
using System;
using System.Collections.Generic;

namespace KioskClientService.API.Services.ProxyApi
{
    public class KioskSubscriptions
    {
        public List<string> EligibleSubscriptionPlanIds { get; set; }
        public List<KioskSubscription> ExistingSubscriptions { get; set; }
    }

    public class KioskSubscription
    {
        public string CustomerSubscriptionId { get; set; }
        public string SubscriptionId { get; set; }
        public string SubscriptionPlanId { get; set; }
        public string CampaignId { get; set; }
        public string SubscriptionTier { get; set; }
        public DateTime? EndDate { get; set; }
        public CustomerSubscriptionPlanStatus status { get; set; }
        public KioskBenefitUsageList BenefitUsages { get; set; }
    }

    /// <summary>
    /// A named subclass of List with no added members, so it behaves exactly like
    /// List&lt;KioskBenefitUsage&gt;.
    /// </summary>
    public class KioskBenefitUsageList : List<KioskBenefitUsage>
    {

    }

    public class KioskBenefitUsage
    {
        public string BenefitId { get; set; }
        /// <summary>
        /// Issued and Used are kept as separate counts; no remaining amount is derived here.
        /// </summary>
        public int Issued { get; set; }
        public int Used { get; set; }
    }
}
