/*
 * Plan status. Active is 0, so an unset value reads as Active.
 */
namespace KioskClientService.API.Services.ProxyApi
{
    public enum CustomerSubscriptionPlanStatus : int
    {
        Active,
        Canceled,
    }
}
