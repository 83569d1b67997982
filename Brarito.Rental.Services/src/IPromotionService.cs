/*
 * Declares the promotion contract that the rental code takes from the locator. It covers the
 * session's promotion, promo code checks on the server, the rules and checks of the campaign's
 * in-cart offers, and how those offers are applied to a cart. It also defines two plain data
 * classes: the texts of the in-cart offer popup and the built-in in-cart offer templates.
 */
using System;
using System.Collections.Generic;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskClientService.Campaign;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Promotion;
using Brarito.Rental.Model.ShoppingCart;

namespace Brarito.Rental.Services
{
    /// <summary>
    /// The session's promotion and the in-cart offers of the kiosk's campaign.
    /// </summary>
    public interface IPromotionService
    {
        /// <summary>
        /// The session's promotion is read, replaced and cleared through these three members.
        /// </summary>
        IPromotion GetPromotion();
        void SetPromotion(IPromotion promotion);
        void ClearPromotion();
        /// <summary>
        /// The result of the server check comes back through the callback and not as a return
        /// value.
        /// </summary>
        void ValidatePromoCodeOnServer(string promoCode, Action<IPromoCodeValidationResult> promoCodeValidationResultCallback);
        InCartOfferMessageText GetInCartOfferMessageText();
        bool CartQualifiesForInCartOffer(IRentalShoppingCart rentalShoppingCart);
        int BrowseCountByCriteria(IRentalShoppingCart rentalShoppingCart, TitleType titleType, TitleFamily titleFamily, List<long> includeProductList, List<long> excludeProductList);
        IPromoCodeValidationInfo ValidateRegularInCartPromo(IRentalShoppingCart rentalShoppingCart);
        IPromotionRule GetInCartPromoActionRule();
        string GetInCartPromoCode();
        void SetFreeInCartPromo(IRentalShoppingCart rentalShoppingCart);
        void SetRentTwoInCartPromo(IRentalShoppingCart rentalShoppingCart);
        void SetPromoToFixedPriceInCart(IRentalShoppingCart rentalShoppingCart, decimal promoValue);
        void SetPromoToFirstNightFreeItemInCart(IRentalShoppingCart rentalShoppingCart);
        /// <summary>
        /// The offer is applied to the line item given as applyToLineItem.
        /// </summary>
        void SetPromoFromCustomerOffer(IRentalShoppingCart rentalShoppingCart, CustomerOffer offer, IRentalShoppingCartTitleItem applyToLineItem);
        /// <summary>
        /// Returns the offer's amount for the given new line item as a decimal, in the same type
        /// the cart's prices use.
        /// </summary>
        decimal CalcInCartOfferPromoAmount(IRentalShoppingCartTitleItem newLineItem, CustomerOffer offer);
        bool IsFreeInCartOfferRunning { get; }
        bool NeedToShowFreeInCartMessage { get; }
        IPromoCodeValidationInfo ValidateFreeInCartOffer();
        bool IsRentTwoInCartOfferRunning { get; }
        bool NeedToShowRentTwoInCartMessage { get; }
        bool IsExcludeEmptyCaseInCartOfferRunning { get; }
        bool IsExclude4KInCartOfferRunning { get; }
        bool IsExcludeDiscountRestrictionInCartOfferRunning { get; }
        bool IsFirstNightFreeItemInCartOfferRunning { get; }
        bool NeedToShowReturnVisitIneligibleCartWarning { get; }
        IPromoCodeValidationInfo ValidateRentTwoInCartPromo();
        List<long> GetInCartIncludeTitleList();
        List<long> GetInCartExcludeTitleList();
        List<TitleType> GetInCartExcludeTitleTypeList();
        bool GetInCartExcludeDiscountRestriction();
        /// <summary>
        /// Takes the campaign's in-cart details, which the in-cart queries above depend on.
        /// </summary>
        void LoadInCartData(KioskInCartDetails inCart);
    }

    /// <summary>
    /// The texts of the in-cart offer popup, in the kiosk's current culture.
    /// </summary>
    public class InCartOfferMessageText
    {
        public string Header { get; set; }
        public string Message { get; set; }
        public string YesButtonText { get; set; }
        public string NoButtonText { get; set; }
    }

    /// <summary>
    /// A built-in in-cart offer: its rules (Content) and the variables the campaign fills in.
    /// </summary>
    public class InCartOfferTemplate
    {
        public string Name { get; set; }
        /// <summary>
        /// ProgramName and VariablesUsed are typed as object, so a caller must check their runtime
        /// type before using them.
        /// </summary>
        public object ProgramName { get; set; }
        public object VariablesUsed { get; set; }
        /// <summary>
        /// Each dictionary holds one rule of the offer, keyed by string; the list stays null until
        /// it is set.
        /// </summary>
        public List<Dictionary<string, object>> Content { get; set; }
    }
}
