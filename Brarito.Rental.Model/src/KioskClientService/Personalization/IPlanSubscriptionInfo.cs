using System;

namespace Brarito.Rental.Model.KioskClientService.Personalization
{
    /// <summary>
    /// A customer's subscription plan and the benefits still open to them.
    /// </summary>
    public interface IPlanSubscriptionInfo
    {
        SubscriptionStatus SubscriptionStatus { get; set; }

        int PlanId { get; set; }

        bool IsOneNightFreeRentalAvailable { get; set; }

        bool IsEarnPointsFor1ExtraNightAvailable { get; set; }

        DateTime? EnrollmentEndDate { get; set; }
    }

    public enum SubscriptionStatus
    {
    }
}
