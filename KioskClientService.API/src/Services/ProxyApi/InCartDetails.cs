/*
 * In-cart campaign record. The constructor sets CampaignType to InCart, but the public setter
 * still lets a caller or deserializer overwrite it.
 */
using System.Collections.Generic;

namespace KioskClientService.API.Services.ProxyApi
{
    public class InCartDetails : BaseDetails
    {
        public InCartDetails() { this.CampaignType = CampaignType.InCart; }
        public long CampaignInCartId { get; set; }
        public InCartType InCartType { get; set; }
        public decimal? Amount { get; set; }
        public string PromoCode { get; set; }
        public List<long> ExcludeTitles { get; set; }
    }
}
