/*
 * Shopping cart model: groups of line items with their totals, plus cart-level discounts.
 */
using System.Collections.Generic;

namespace KioskClientService.API.Services.Transaction
{
    public class ShoppingCart
    {
        /// <summary>
        /// Both lists start empty so callers can add to them without null checks, though the
        /// setters still let null be assigned.
        /// </summary>
        public ShoppingCart()
        {
            Groups = new List<LineItemGroup>();
            Discounts = new List<Discount>();
        }

        public List<LineItemGroup> Groups { get; set; }
        public List<Discount> Discounts { get; set; }
    }

    public class LineItemGroup
    {
        public LineItemGroupType GroupType { get; set; }
        public List<LineItem> Items{ get; set; }
        public Totals Totals { get; set; }
    }

    /// <summary>
    /// Return flow only. Due to possible extra nights, we added a extra int field
    /// </summary>
    public class ReturnFlowEstimatedAccrualPricing : Pricing
    {
        public int? ExtraNightDays { get; set; }
    }

    /// <summary>
    /// A discount on one product; the nullable members can be absent from incoming data, while
    /// Amount and Status default to zero.
    /// </summary>
    public class Discount
    {
        public long ProductId { get; set; }
        public DiscountType DiscountType { get; set; }
        public string PromotionCode { get; set; }
        public decimal? PromotionCodeValue { get; set; }
        public PromotionIntentCode? PromotionIntentCode { get; set; }
        public int? RedemptionPoints { get; set; }
        public decimal Amount { get; set; }
        public short Status { get; set; }
        public bool? ApplyOnlyToProduct { get; set; }
    }
}
