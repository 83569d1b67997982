/*
 * Plain data holder for a default promotion: its code, intent code and optional amount.
 */
using Brarito.Rental.Model;

namespace Brarito.Rental.Services.Promotion
{
    public class DefaultPromo : IDefaultPromo
    {
        public string PromoCode { get; set; }
        public string PromotionIntentCode { get; set; }
        public double? Amount { get; set; }
    }
}
