/*
 * Holds one promotion for the rental cart: its pricing, rent and get terms, campaign titles, and
 * the cart items it qualifies for and discounts. Most members are plain settable data.
 * IsProductSpecific and IsExternallyValidated are derived from the intent, and CartItemAction from
 * the action code. IsBraritoPlusFreeOneNightRental queries the data service on every read, so
 * reading it depends on that service being registered with the service locator.
 */
using Newtonsoft.Json;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Analytics;
using Brarito.Rental.Model.ShoppingCart;
using System;
using System.Collections.Generic;
using Brarito.Rental.Model.DataService;

namespace Brarito.Rental.Services.Promotion
{
    public class Promotion : IPromotion
    {
        /// <summary>
        /// Starts true, so full discounts are allowed unless a caller sets this to false.
        /// </summary>
        public bool AllowFullDiscount { get; set; } = true;

        /// <summary>Constructor for IPromotion object.</summary>
        public Promotion()
        {
            // A new promotion starts with empty item lists, not validated post vend, and with a
            // cart-level discount.
            QualifyingItems = new List<IRentalShoppingCartTitleItem>();
            PromotionItems = new List<IPromotionItem>();
            IsValidatedPostVend = false;
            DiscountType = DiscountType.ShoppingCartLevel;
        }

        public string Name { get; set; }
        public int CampaignId { get; set; }
        public decimal OriginalPrice { get; set; }
        public decimal Price { get; set; }
        public int Quantity { get; set; }
        public PromotionIntentCode Intent { get; set; }
        public decimal OriginalPercent { get; set; }
        public decimal Percent { get; set; }
        public byte RentQuantity { get; set; }
        public PromotionRentFormat? RentFormat { get; set; }
        public int? RentInDays { get; set; }
        public byte GetQuantity { get; set; }
        public PromotionGetFormat? GetFormat { get; set; }
        public int? GetInDays { get; set; }
        public ICampaignTitles CampaignTitles { get; set; }
        public int? ProductTypeId { get; set; }
        public List<int> FormatIds { get; set; }
        public IList<IRentalShoppingCartTitleItem> QualifyingItems { get; set; }
        public IList<IPromotionItem> PromotionItems { get; set; }

        public bool IsProductSpecific
        {
            // True for native product get and rent intents and for native Brarito+. An external
            // intent counts only when its campaign has at least one title, so External with null
            // CampaignTitles or an empty list gives false.
            get
            {
                return (Intent == PromotionIntentCode.NativeProductGet ||
                        Intent == PromotionIntentCode.NativeProductRent) ||
                    (Intent == PromotionIntentCode.External && CampaignTitles?.Titles?.Count > 0) ||
                    Intent == PromotionIntentCode.NativeBraritoPlus;
            }
        }

        public bool IsValidatedPostVend { get; set; }
        public DiscountType DiscountType { get; set; }
        /// <summary>
        /// Only the native Brarito+ intent is treated as externally validated.
        /// </summary>
        public bool IsExternallyValidated => Intent == PromotionIntentCode.NativeBraritoPlus;
        public PromotionActionCode ActionCode { get; set; }
        public RentalShoppingCartItemAction CartItemAction
        {
            // Remove maps to Remove, and every other action code maps to Add.
            get => ActionCode == PromotionActionCode.Remove ? RentalShoppingCartItemAction.Remove : RentalShoppingCartItemAction.Add;
        }

        /// <summary>
        /// Resolves IDataService and looks up a Brarito+ promo campaign by CampaignId on each read.
        /// The result is true when a campaign is found, and repeated reads repeat the lookup.
        /// </summary>
        public bool IsBraritoPlusFreeOneNightRental =>
            Core.ServiceLocator.Instance.GetService<IDataService>().GetBraritoPlusPromoCampaign(CampaignId) != null;

        public IDefaultPromo? DefaultPromo { get; set; }
        /// <summary>Boolean value for isReturnVisit</summary>
        public bool IsReturnVisit { get; set; }
    }
}
