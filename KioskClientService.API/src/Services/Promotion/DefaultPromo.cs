/*
 * Promotion defaults: a promo code, its intent code and an optional amount.
 */
namespace KioskClientService.API.Services.Promotion
{
    public class DefaultPromo
    {
        public string PromoCode { get; set; }
        public string PromotionIntentCode { get; set; }
        public double? Amount { get; set; }
    }
}
