/*
 * Holds one plan from the subscription reply. SubscriptionPlans builds a product only from plans
 * whose SubscriptionId is "RBPLUS".
 */
using System.Collections.ObjectModel;
using Brarito.Rental.Model;

namespace Brarito.Rental.Services.KioskClientService.Subscriptions
{
    public class SubscriptionPlan
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string SubscriptionId { get; set; }

        public bool IsPromotional { get; set; }

        public Collection<SubscriptionPlanItem> PlanItems { get; set; }
    }
}
