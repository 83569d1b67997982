/*
 * Configuration holding a subscription-plans switch and two plan name strings.
 */
namespace KioskClientService.API.Services.Subscription
{
    public class SubscriptionConfigs
    {
        public bool SubscriptionPlansActive { get; set; }

        public string BrowseStarzSubscriptionPlan { get; set; }

        public string MyBagStarzSubscriptionPlan { get; set; }
    }
}
