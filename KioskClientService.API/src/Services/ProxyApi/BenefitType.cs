/*
 * Benefit kind. The default value 0 is PromoCode, not Error.
 */
namespace KioskClientService.API.Services.ProxyApi
{
    public enum BenefitType
    {
        PromoCode,
        Points,
        ExtendedTime,
        Error,
    }
}
