using System;
using System.Collections.Generic;

namespace Brarito.Rental.Model.KioskClientService.Transactions
{
    /// <summary>
    /// The shopping cart as the kiosk client service's transaction routes take it: line item groups (rental 1,
    /// purchase 2, subscription 3) with their items and totals, and the cart's discounts.
    /// </summary>
    public class MessageShoppingCart
    {
        public List<MessageLineItemGroup> Groups { get; set; } = new List<MessageLineItemGroup>();
        public List<MessageDiscount> Discounts { get; set; } = new List<MessageDiscount>();
    }

    public class MessageLineItemGroup
    {
        public int GroupType { get; set; }
        public List<MessageLineItem> Items { get; set; } = new List<MessageLineItem>();
        public MessageTotals Totals { get; set; } = new MessageTotals();
    }

    public class MessageLineItem
    {
        public long ProductId { get; set; }
        public MessagePricing Pricing { get; set; }
    }

    public class MessagePricing
    {
        public decimal Price { get; set; }
        public decimal TaxAmount { get; set; }
    }

    public class MessageTotals
    {
        public decimal SubTotal { get; set; }
        public decimal TaxAmount { get; set; }
        public decimal DiscountAmount { get; set; }
        public decimal GrandTotal { get; set; }
    }

    public class MessageDiscount
    {
        public long ProductId { get; set; }
        public int DiscountType { get; set; }
        public string PromotionCode { get; set; }
        public decimal Amount { get; set; }
    }

    /// <summary>
    /// The loyalty estimate routes' payload: the kiosk, the customer and the cart.
    /// </summary>
    public class CartMessage
    {
        public Guid MessageId { get; set; }
        public long KioskId { get; set; }
        public string CustomerProfileNumber { get; set; }
        public MessageShoppingCart ShoppingCart { get; set; } = new MessageShoppingCart();
    }
}
