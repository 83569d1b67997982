/*
 * Data returned by promo code validation: connection and store details, the success flag and
 * response text, and the promotion's terms. The terms cover amount, intent, rent and get quantity
 * and format, campaign titles, product type, format ids, action, whether a full discount is
 * allowed, and an optional default promo.
 */
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Promotion;
using System.Collections.Generic;

namespace Brarito.Rental.Services.Promotion
{
    public class PromoCodeValidationResult : IPromoCodeValidationResult
    {
        public bool IsStandAlone { get; set; }
        public bool IsOnline { get; set; }
        public string ServerName { get; set; }
        public bool Success { get; set; }
        public string StoreNumber { get; set; }
        public string PromoCode { get; set; }
        public string Response { get; set; }
        public decimal Amount { get; set; }
        public PromotionIntentCode IntentCode { get; set; }
        public int RentQuantity { get; set; }
        public PromotionRentFormat RentFormat { get; set; }
        public int GetQuantity { get; set; }
        public PromotionGetFormat GetFormat { get; set; }
        public ICampaignTitles CampaignTitles { get; set; }
        /// <summary>
        /// Nullable, so an absent product type stays distinct from a real id.
        /// </summary>
        public int? ProductTypeId { get; set; }
        public List<int> FormatIds { get; set; }
        public PromotionActionCode ActionCode { get; set; }
        /// <summary>
        /// Nullable, so "not given" stays distinct from false.
        /// </summary>
        public bool? AllowFullDiscount { get; set; }
        public IDefaultPromo DefaultPromo { get; set; }
    }
}
