/*
 * Result of checking a cart against a promo code: overall validity, a flag for each specific
 * reason it can fail, the price, percent, title and message, and the promotion and qualifying
 * items.
 */
using Brarito.Rental.Model;
using Brarito.Rental.Model.Promotion;
using Brarito.Rental.Model.ShoppingCart;
using System.Collections.Generic;

namespace Brarito.Rental.Services.Promotion
{
    public class PromoCodeValidationInfo : IPromoCodeValidationInfo
    {
        /// <summary>
        /// Both lists start empty rather than null, so callers can add to them or enumerate them
        /// without a null check.
        /// </summary>
        public PromoCodeValidationInfo()
        {
            PromotionItems = new List<IPromotionItem>();
            QualifyingItems = new List<IRentalShoppingCartTitleItem>();
        }

        public bool IsCartValid { get; set; }
        public bool IsCartInvalidBecauseOfMultiNightPricing { get; set; }
        public bool IsCartInvalidBecauseOfFlashDeal { get; set; }
        public bool IsCartInvalidBecauseOfDiscountRestriction { get; set; }
        public decimal Price { get; set; }
        public decimal Percent { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public IList<IPromotionItem> PromotionItems { get; set; }
        public IList<IRentalShoppingCartTitleItem> QualifyingItems { get; set; }
    }
}
