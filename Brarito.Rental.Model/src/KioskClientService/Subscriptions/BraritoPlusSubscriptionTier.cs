/*
 * Tiers start at 1, so the default value 0 matches no named member.
 */
namespace Brarito.Rental.Model.KioskClientService.Subscriptions
{
    public enum BraritoPlusSubscriptionTier
    {
        Tier1 = 1,
        Tier2 = 2
    }
}
