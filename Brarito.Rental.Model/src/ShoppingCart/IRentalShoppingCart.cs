/*
 * Declares the rental cart for one shopping session, identified by ShoppingSessionId. It adds and
 * removes title and subscription lines, queries them by product, action or filter criteria, and
 * exposes totals, service fee, promotion, loyalty-redemption, upsell and in-cart offer state.
 * Handlers subscribe to OnChange, typed by RentalShoppingCartChanged, so each receives the cart.
 * Promo code, service fee and loyalty points have their own update or clear methods.
 */
using System;
using System.Collections.Generic;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Pricing;
using Brarito.Rental.Model.Personalization;
using Brarito.Rental.Model.Promotion;

namespace Brarito.Rental.Model.ShoppingCart
{
	public interface IRentalShoppingCart
	{
		void SetDefaultServiceFee(decimal defaultServiceFee);
		int MaximumCapacity { get; }
		event RentalShoppingCartChanged OnChange;
		void TriggerChangeNotification();
		Guid ShoppingSessionId { get; }
		/// <summary>
		/// Each add method returns a bool outcome; AddTitleItem also takes the pricing record for
		/// the line, which a title item can hold in PricingRecord.
		/// </summary>
		bool AddItem(IBaseRentalShoppingCartItem rentalShoppingCartItem);
		bool AddTitleItem(IRentalShoppingCartTitleItem rentalShoppingCartTitleItem, IPricingRecord pricingRecord);
		bool AddSubscriptionItem(IRentalShoppingCartSubscriptionItem rentalShoppingCartSubscriptionItem);
		/// <summary>
		/// The service's RemoveItemFromRentalShoppingCartByProductId has the same userRemoved
		/// parameter and defaults it to true.
		/// </summary>
		void RemoveItem(IBaseRentalShoppingCartItem rentalShoppingCartItem, bool userRemoved);
		void Clear();
		IBaseRentalShoppingCartItem GetItem(int index);
		IList<IBaseRentalShoppingCartItem> Items { get; }
		IList<IRentalShoppingCartTitleItem> TitleItems { get; }
		IList<IRentalShoppingCartSubscriptionItem> SubscriptionItems { get; }
		bool HasTitleItem(long productId);
		bool HasAnyTitleRollupTitle(ITitleRollupProduct titleRollupProduct);
		/// <summary>
		/// Two overloads: one takes a specific subscription product, the other a SubscriptionType.
		/// </summary>
		bool HasSubscriptionItem(ISubscriptionProduct subscriptionProduct);
		bool HasSubscriptionItem(SubscriptionType subscriptionType);
		bool HasItemAction(RentalShoppingCartItemAction action);
		bool HasItemWithAction(long productId, RentalShoppingCartItemAction action);
		bool HasMultiDiscItem();
		int Count { get; }
		bool IsFull { get; }
		IUpsellInfo UpsellInfo { get; }
		IComingSoonOptinInfo ComingSoonOptInInfo { get; }
		void ClearPromoCode();
		Brarito.Rental.Model.IPromotion Promotion { get; }
		decimal DefaultServiceFee { get; }
		void UpdateServiceFee();
		IPromoCodeValidationInfo ValidateAndUpdatePromoCode();
		void ReValidatePromoCodeAfterVend();
		ITotals Totals { get; }
		OptInConfirmationStatus MarketingOptInConfirmationStatus { get; set; }
		void ClearLoyaltyPointsToBeEarned();
		void ClearAllLoyaltyPointsRecords();
		IList<IRentalShoppingCartTitleItem> RedeemableItems { get; }
		IList<IRentalShoppingCartTitleItem> ToBeRedeemedItems { get; }
		int TotalPointsToBeEarned { get; }
		bool HasItemsToBeRedeemed { get; }
		bool HasBraritoPlusFreeOneNightRentalSelected { get; }
		void Abandon(string reason);
		IServiceFee ServiceFee { get; set; }
		bool ServiceFeeEnabled { get; }
		bool InCartPromoOfferMade { get; set; }
		bool InCartPromoOfferCancel { get; set; }
		bool InCartPromoOfferAccepted { get; }
		bool InCartDoNotShow { get; set; }
		bool InCartTitleMarketing { get; set; }
		bool PickupRecommendationsShown { get; set; }
		bool PickupRecommendationsSelected { get; }
		List<IRentalShoppingCartTitleItem> GetTitleItemsByCriteria(IRentalShoppingCartFilterCriteria filterCriteria);
		/// <summary>
		/// Takes, in the same order, one parameter for each of the fourteen properties of
		/// IRentalShoppingCartFilterCriteria, so a change to either list belongs in both.
		/// </summary>
		List<IRentalShoppingCartTitleItem> GetTitleItemsByCriteria(RentalShoppingCartItemAction? action, RentalShoppingCartItemSequence? sequence, TitleType titleType, TitleFamily titleFamily, List<long> includeProducts, List<long> excludeProducts, List<TitleType> productTypes, int? productTypeId, List<int> formatIds, bool includeMultiNightPricedItems, bool includeFlashDeals, bool includeLoyaltyRedeemedItems, bool? includeBraritoPlusFreeOnNightRentalItems, bool includeDiscountRestrictionItems);
		IRentalShoppingCart ShallowClone();
	}
}
