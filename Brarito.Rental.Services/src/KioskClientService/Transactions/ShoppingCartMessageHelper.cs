using System;
using System.Collections.Generic;
using System.Linq;
using Brarito.Core;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskClientService.Transactions;
using Brarito.Rental.Model.ShoppingCart;

namespace Brarito.Rental.Services
{
    /// <summary>
    /// Builds the transaction message's cart from the rental shopping cart.
    /// </summary>
    public static class ShoppingCartMessageHelper
    {
        private const int RentalGroup = 1;
        private const int PurchaseGroup = 2;
        private const int SubscriptionGroup = 3;
        private const int PromotionCodeDiscount = 1;

        /// <summary>
        /// The cart of the shopping session, with its promotion; empty when the session has no rental cart.
        /// </summary>
        public static MessageShoppingCart CreateShoppingCart(Guid sessionId)
        {
            var cart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>()?.GetRentalShoppingCart(sessionId);
            return CreateShoppingCart(cart, cart?.Promotion, true);
        }

        /// <summary>
        /// Titles are grouped as rentals or purchases by their action, subscriptions on their own; each item's tax is
        /// its price at its tax rate. The cart's discount goes to the rental group and, with a promotion, is sent
        /// as the promotion code's discount. The message is the same for an authorization and a reconcile.
        /// </summary>
        public static MessageShoppingCart CreateShoppingCart(IRentalShoppingCart cart, IPromotion promotion, bool isAuthorize)
        {
            var message = new MessageShoppingCart();
            if (cart == null)
                return message;
            var rentals = NewGroup(RentalGroup, cart.TitleItems.Where(item => item.Action != RentalShoppingCartItemAction.Buy), item => item.ProductId);
            var purchases = NewGroup(PurchaseGroup, cart.TitleItems.Where(item => item.Action == RentalShoppingCartItemAction.Buy), item => item.ProductId);
            var subscriptions = NewGroup(SubscriptionGroup, cart.SubscriptionItems, item => 0L);
            decimal discount = cart.Totals?.DiscountAmountUsed ?? 0m;
            rentals.Totals.DiscountAmount = discount;
            rentals.Totals.GrandTotal -= discount;
            message.Groups.AddRange(new[] { rentals, purchases, subscriptions }.Where(group => group.Items.Count > 0));
            if (promotion != null && discount != 0m)
                message.Discounts.Add(new MessageDiscount { DiscountType = PromotionCodeDiscount, PromotionCode = promotion.Name, Amount = discount });
            return message;
        }

        /// <summary>
        /// The loyalty estimate's message (estimateType names the call in the log): the kiosk, the customer and
        /// the current cart with its promotion.
        /// </summary>
        public static CartMessage CreateCartMessage(string customerProfileNumber, string estimateType)
        {
            var cart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>()?.CurrentRentalShoppingCart;
            var message = new CartMessage
            {
                MessageId = Guid.NewGuid(),
                KioskId = ServiceLocator.Instance.GetService<IStoreManager>()?.KioskId ?? 0,
                CustomerProfileNumber = customerProfileNumber,
                ShoppingCart = CreateShoppingCart(cart, cart?.Promotion, false)
            };
            LogHelper.Instance.Log("{0} cart message {1}", estimateType, message.MessageId);
            return message;
        }

        private static MessageLineItemGroup NewGroup<T>(int groupType, IEnumerable<T> items, Func<T, long> productId) where T : IBaseRentalShoppingCartItem
        {
            var group = new MessageLineItemGroup { GroupType = groupType };
            foreach (var item in items)
            {
                var pricing = new MessagePricing { Price = item.ExtendedPrice, TaxAmount = Math.Round(item.ExtendedPrice * item.TaxRate, 2) };
                group.Items.Add(new MessageLineItem { ProductId = productId(item), Pricing = pricing });
                group.Totals.SubTotal += pricing.Price;
                group.Totals.TaxAmount += pricing.TaxAmount;
            }
            group.Totals.GrandTotal = group.Totals.SubTotal + group.Totals.TaxAmount;
            return group;
        }
    }
}
