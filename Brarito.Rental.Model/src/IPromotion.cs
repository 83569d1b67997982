/*
 * Holds one promotion as settable data. Four members are getter-only and take their values from
 * the implementation: IsProductSpecific, IsExternallyValidated, CartItemAction and
 * IsBraritoPlusFreeOneNightRental.
 */
using System.Collections.Generic;
using Brarito.Rental.Model.ShoppingCart;

namespace Brarito.Rental.Model
{
    /// <summary>
    /// A promotion applied to the rental cart: what it takes off, for which titles and formats.
    /// </summary>
    public interface IPromotion
    {
        bool AllowFullDiscount { get; set; }
        string Name { get; set; }
        int CampaignId { get; set; }
        /// <summary>
        /// Price and percent each keep an original value beside the current one, so the original is
        /// still available after Price or Percent is changed.
        /// </summary>
        decimal OriginalPrice { get; set; }
        decimal Price { get; set; }
        int Quantity { get; set; }
        PromotionIntentCode Intent { get; set; }
        decimal OriginalPercent { get; set; }
        decimal Percent { get; set; }
        /// <summary>
        /// Rent and get quantities are bytes, so each holds 0 to 255. Their formats are nullable
        /// and may be left unset.
        /// </summary>
        byte RentQuantity { get; set; }
        PromotionRentFormat? RentFormat { get; set; }
        byte GetQuantity { get; set; }
        PromotionGetFormat? GetFormat { get; set; }
        ICampaignTitles CampaignTitles { get; set; }
        int? ProductTypeId { get; set; }
        List<int> FormatIds { get; set; }
        IList<IRentalShoppingCartTitleItem> QualifyingItems { get; set; }
        IList<IPromotionItem> PromotionItems { get; set; }
        bool IsProductSpecific { get; }
        bool IsValidatedPostVend { get; set; }
        DiscountType DiscountType { get; set; }
        bool IsExternallyValidated { get; }
        PromotionActionCode ActionCode { get; set; }
        RentalShoppingCartItemAction CartItemAction { get; }
        bool IsBraritoPlusFreeOneNightRental { get; }
        IDefaultPromo DefaultPromo { get; set; }
        bool IsReturnVisit { get; set; }
    }
}
