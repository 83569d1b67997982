/*
 * Plain data shape linking a customer subscription id to a subscription id and a description.
 */
namespace KioskClientService.API.Services.ProxyApi
{
    public class KioskSegment
    {
        public string CustomerSubscriptionId { get; set; }
        public string SubscriptionId { get; set; }
        public string Description { get; set; }
    }
}
