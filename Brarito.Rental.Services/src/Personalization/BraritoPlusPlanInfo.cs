/*
 * Holds a customer's Brarito+ plan details and derives whether the plan has ended by comparing its
 * optional end date with the current UTC time.
 */
using Brarito.Rental.Model.KioskClientService.Subscriptions;
using Brarito.Rental.Model.Personalization;
using System;

namespace Brarito.Rental.Services.Personalization
{
    public class BraritoPlusPlanInfo : IBraritoPlusPlanInfo
    {
        public string PlanId { get; set; }
        public BraritoPlusSubscriptionTier SubscriptionTier { get; set; }
        public SubscriptionPlanStatus SubscriptionStatus { get; set; }
        public bool IsEarnPointsFor1ExtraNightAvailable { get; set; }
        public DateTime? SubscriptionEndDate { get; set; }

        public bool HasSubscriptionEnded
        {
            // A null end date counts as not ended. The comparison is strict, so an end date equal
            // to now is not yet ended.
            get => SubscriptionEndDate.HasValue && SubscriptionEndDate.Value < DateTime.UtcNow;
        }
    }
}
