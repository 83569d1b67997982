/*
 * Enums for billing period, period unit, benefit type and benefit period. Each one ends with an
 * Error member, and BillingPeriod starts with None, which is its default value.
 */
using Newtonsoft.Json;

namespace Brarito.Rental.Services.KioskClientService.Subscriptions
{
    public enum BillingPeriod
    {
        None,
        Monthly,
        Yearly,
        Error
    }

    public enum PeriodUnit
    {
        Day,
        Month,
        Year,
        Error
    }

    public enum BenefitType
    {
        PromoCode,
        Points,
        ExtendedTime,
        Error
    }

    public enum BenefitPeriod
    {
        Monthly,
        Yearly,
        Unlimited,
        Error
    }
}
