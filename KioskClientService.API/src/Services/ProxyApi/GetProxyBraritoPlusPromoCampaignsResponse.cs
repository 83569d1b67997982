/*
 * Proxy response that lists Brarito Plus promo campaigns, each a campaign id with its subscription
 * tier; it starts as a successful 200 with an empty list.
 */
using KioskClientService.API.App;
using System.Collections.Generic;

namespace KioskClientService.API.Services.ProxyApi
{
    public class GetProxyBraritoPlusPromoCampaignsResponse : BaseResponse, IMessageScrub
    {
        public GetProxyBraritoPlusPromoCampaignsResponse() : base(200)
        {
            Success = true;
        }

        public List<BraritoPlusPromoCampaign> BraritoPlusPromoCampaigns { get; } = new List<BraritoPlusPromoCampaign>();
    }

    public class BraritoPlusPromoCampaign
    {
        public int PromoCampaignId { get; set; }
        public BraritoPlusSubscriptionTier Tier { get; set; }
    }
}
