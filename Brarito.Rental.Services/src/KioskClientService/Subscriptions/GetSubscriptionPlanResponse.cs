/*
 * Body of the subscription plans reply. KioskClientServiceSubscriptions deserializes it, and
 * SubscriptionPlans turns its plan and promo campaign lists into models.
 */
using System.Collections.Generic;
using Brarito.Rental.Model;
using Brarito.Rental.Services;

namespace Brarito.Rental.Services.KioskClientService.Subscriptions
{
    public class GetSubscriptionPlanResponse : BaseResponse
    {
        public bool Active { get; set; }

        public string BrowseStarzSubscriptionPlan { get; set; }

        public string MyBagStarzSubscriptionPlan { get; set; }

        public List<SubscriptionPlan> SubscriptionPlans { get; set; }

        public List<BraritoPlusPromoCampaign> BraritoPlusPromoCampaigns { get; set; }
    }
}
