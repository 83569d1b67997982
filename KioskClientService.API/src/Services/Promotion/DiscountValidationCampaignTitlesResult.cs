/*
 * A list of title ids plus an Include flag for a discount validation campaign.
 */
using System.Collections.Generic;

namespace KioskClientService.API.Services.Promotion
{
    public class DiscountValidationCampaignTitlesResult
    {
        public bool Include { get; set; }
        public List<long> Titles { get; set; }
    }
}
