/*
 * Fetches the subscription plans: subscription products and promo campaigns, both as settable
 * lists.
 */
using System.Collections.Generic;
using Brarito.Rental.Model.KioskProduct;

namespace Brarito.Rental.Model.KioskClientService.Subscriptions
{
    public interface IKioskClientServiceSubscriptions
    {
        ISubscriptionPlans GetSubscriptionPlans();
    }

    public interface ISubscriptionPlans
    {
        List<ISubscriptionProduct> SubscriptionProducts { get; set; }

        List<IBraritoPlusPromoCampaign> BraritoPlusPromoCampaigns { get; set; }
    }
}
