using System.Collections.Generic;

namespace Brarito.Rental.Model.KioskClientService.Promotion
{
    /// <summary>
    /// What a promotion code grants, as the kiosk client service validates it.
    /// </summary>
    public class PromotionCodeValidationResponse
    {
        public decimal Amount { get; set; }

        public string PromotionIntentCode { get; set; }

        public string RentFormat { get; set; }

        public byte? RentQty { get; set; }

        public byte? GetQty { get; set; }

        public string GetFormat { get; set; }

        public DiscountValidationCampaignTitlesResult CampaignTitles { get; set; }

        public int? ProductTypeId { get; set; }

        public List<int> FormatIds { get; set; }

        public string ActionType { get; set; }

        public bool? AllowFullDiscount { get; set; }

        public DefaultPromoResult DefaultPromo { get; set; }

        public string Error { get; set; }
    }

    /// <summary>
    /// The titles a promotion is limited to (Include) or excluded from.
    /// </summary>
    public class DiscountValidationCampaignTitlesResult
    {
        public bool Include { get; set; }

        public List<long> Titles { get; set; }
    }

    /// <summary>
    /// The promotion applied instead when the code itself does not apply.
    /// </summary>
    public class DefaultPromoResult
    {
        public string PromoCode { get; set; }

        public string PromotionIntentCode { get; set; }

        public double? Amount { get; set; }
    }
}
