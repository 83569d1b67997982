/*
 * Describes a promotion rule as settable data. It holds the satisfy and offer conditions as
 * strings, an optional cart action and sequence, title and product filters, and quantity bounds.
 * It also holds redemption details and the texts of the in-cart offer.
 */
using System.Collections.Generic;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.ShoppingCart;

namespace Brarito.Rental.Model
{
    /// <summary>
    /// A promotion rule: when it applies (browse, cart, product), to which titles, and what it
    /// offers.
    /// </summary>
    public interface IPromotionRule
    {
        string SatisfyCondition { get; set; }
        string OfferCondition { get; set; }
        RentalShoppingCartItemAction? Action { get; set; }
        RentalShoppingCartItemSequence? Sequence { get; set; }
        TitleType TitleType { get; set; }
        TitleFamily TitleFamily { get; set; }
        /// <summary>
        /// The include and exclude product id lists are separate, and nothing here says which wins
        /// when an id is in both.
        /// </summary>
        List<long> IncludeProducts { get; set; }
        List<long> ExcludeProducts { get; set; }
        List<TitleType> ProductTypes { get; set; }
        int MinimumQuantity { get; set; }
        int MaximumQuantity { get; set; }
        bool? AskOnlyOnce { get; set; }
        string RedemptionRule { get; set; }
        /// <summary>
        /// RedemptionAmount is a string, not a decimal, so any parsing happens where it is used.
        /// </summary>
        string RedemptionAmount { get; set; }
        string RedemptionCode { get; set; }
        string OfferLanguage { get; set; }
        string OfferMessageVersion { get; set; }
        string OfferAction { get; set; }
        string InCartPromoHeaderMessage { get; set; }
        string InCartPromoBodyMessage { get; set; }
        string InCartPromoYesButton { get; set; }
        string InCartPromoNoButton { get; set; }
    }
}
