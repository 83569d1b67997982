using System;
using System.Runtime.Serialization;

namespace Brarito.Rental.Model.KioskClientService.Transactions
{
    /// <summary>
    /// The promotion offered for the customer's next visit when a disc is returned.
    /// </summary>
    public class ReturnVisitPromotionInfo
    {
        public bool Success { get; set; }

        public bool IsLastDisc { get; set; }

        public ReturnVisitPromo Promo { get; set; }
    }

    public class ReturnVisitPromo
    {
        public string PromoCode { get; set; }

        public ReturnPromoType PromoType { get; set; }

        public decimal? Amount { get; set; }

        public DateTime ExpirationDate { get; set; }
    }

    /// <summary>
    /// The kiosk client service sends the type by name: AmountOff or FirstNightFree.
    /// </summary>
    public enum ReturnPromoType
    {
        [EnumMember(Value = "AmountOff")]
        Amount = 0,
        [EnumMember(Value = "FirstNightFree")]
        FreeRental = 1,
        FIXED_AMOUNT = 2,
        UPGRADE = 3
    }
}
