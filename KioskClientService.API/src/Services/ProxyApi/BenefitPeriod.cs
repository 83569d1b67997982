/*
 * Benefit period. The default value 0 is Monthly, not Error.
 */
namespace KioskClientService.API.Services.ProxyApi
{
    public enum BenefitPeriod
    {
        Monthly,
        Yearly,
        Unlimited,
        Error,
    }
}
