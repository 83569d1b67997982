/*
 * A promotional campaign, exposed only by its integer id.
 */
namespace Brarito.Rental.Model.KioskClientService.Subscriptions
{
    public interface IBraritoPlusPromoCampaign
    {
        int PromoCampaignId { get; }
    }
}
