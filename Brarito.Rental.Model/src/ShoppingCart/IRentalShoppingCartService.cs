/*
 * Manages rental carts by Guid: it creates, fetches and removes a cart by id, and
 * OnRentalShoppingCartAdded hands each added cart to its handlers. Other members act on the cart
 * of a given session id: multi-disc, non-reserved and promo-offer lines, removal by product id,
 * barcodes for vending and multi-night offers. It also builds title or subscription lines from a
 * product or product id.
 */
using System;
using System.Collections.Generic;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Promotion;

namespace Brarito.Rental.Model.ShoppingCart
{
	public interface IRentalShoppingCartService
	{
		event RentalShoppingCartAdded OnRentalShoppingCartAdded;
		void Initialize();
		IRentalShoppingCart GetRentalShoppingCart(Guid id);
		IRentalShoppingCart CreateNew(Guid id);
		bool RemoveRentalShoppingCart(Guid id);
		void AddMultiDiscDiscsToRentalShoppingCart(Guid shoppingCartSessionId);
		void RemoveMultiDiscDiscsFromRentalShoppingCart(Guid shoppingCartSessionId);
		void RemoveNonReservedProductsFromRentalShoppingCart(Guid shoppingCartSessionId);
		void RemovePromoOfferFromCart(Guid shoppingSessionId, bool force = false);
		IRentalShoppingCartTitleItem CreateRentalShoppingCartItemFromProductId(long productId);
		IRentalShoppingCartTitleItem CreateRentalShoppingCartItemFromTitleProduct(ITitleProduct titleProduct);
		IRentalShoppingCartSubscriptionItem CreateRentalShoppingCartItemFromSubscriptionProduct(ISubscriptionProduct subscriptionProduct);
		bool CurrentRentalShoppingCartIsFull { get; }
		/// <summary>
		/// userRemoved defaults to true, so callers that omit it pass true.
		/// </summary>
		void RemoveItemFromRentalShoppingCartByProductId(Guid shoppingCartSessionId, long productId, bool userRemoved = true);
		void SendRentalShoppingCartToAnalytics(IRentalShoppingCart rentalShoppingCart);
		IRentalShoppingCart CurrentRentalShoppingCart { get; }
		List<string> AssignBarcodesToVend(IRentalShoppingCart rentalShoppingCart);
		void AddMultiNightOfferToItem(IRentalShoppingCartTitleItem rentalShoppingCartItem, CustomerOffer selectedOffer);
		void RemoveMultiNightOfferFromItem(IRentalShoppingCartTitleItem rentalShoppingCartItem);
	}
}
