/*
 * Subscription tiers numbered 1 and 2. The value 0 has no name.
 */
namespace KioskClientService.API.Services.ProxyApi
{
    public enum BraritoPlusSubscriptionTier
    {
        Tier1 = 1,
        Tier2 = 2
    }
}
