using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Brarito.Rental.Model.KioskClientService.Campaign
{
    /// <summary>
    /// The in-cart offer of the running campaign.
    /// </summary>
    public class KioskInCartDetails
    {
        public long CampaignId { get; set; }

        public long CampaignInCartId { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public InCartType InCartType { get; set; }

        public decimal? Amount { get; set; }

        public string PromoCode { get; set; }

        public List<long> ExcludeTitles { get; set; }
    }

    /// <summary>
    /// The kiosk client service sends the type by its own names; each member carries the name it
    /// arrives as.
    /// </summary>
    public enum InCartType : byte
    {
        [EnumMember(Value = "RentOneGetFixedOff")]
        FixedDiscount = 0,
        FirstNightFree = 1
    }
}
