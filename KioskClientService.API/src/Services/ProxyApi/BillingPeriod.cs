/*
 * Billing period. The default value 0 is None, and Error is 3.
 */
namespace KioskClientService.API.Services.ProxyApi
{
    public enum BillingPeriod
    {
        None,
        Monthly,
        Yearly,
        Error,
    }
}
