/*
 * Outcome of checking a promo code against the cart: an overall validity flag and three specific
 * reasons for invalidity, a price and a percent, display title and message, the per-item promotion
 * amounts, and the cart items that qualify.
 */
using System.Collections.Generic;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.Model.Profile;

namespace Brarito.Rental.Model.Promotion
{
	public interface IPromoCodeValidationInfo
	{
		bool IsCartValid { get; set; }
		bool IsCartInvalidBecauseOfMultiNightPricing { get; set; }
		bool IsCartInvalidBecauseOfFlashDeal { get; set; }
		bool IsCartInvalidBecauseOfDiscountRestriction { get; set; }
		decimal Price { get; set; }
		decimal Percent { get; set; }
		string Title { get; set; }
		string Message { get; set; }
		IList<IPromotionItem> PromotionItems { get; set; }
		IList<IRentalShoppingCartTitleItem> QualifyingItems { get; set; }
	}
}
