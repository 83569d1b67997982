/*
 * Bundles the filter for the cart's GetTitleItemsByCriteria; its fourteen properties match, in
 * order, the parameters of that method's long overload. Action, Sequence, ProductTypeId and the
 * free-rental flag are nullable and can be left null.
 */
using System;
using System.Collections.Generic;
using Brarito.Rental.Model.KioskProduct;

namespace Brarito.Rental.Model.ShoppingCart
{
	public interface IRentalShoppingCartFilterCriteria
	{
		RentalShoppingCartItemAction? Action { get; set; }
		RentalShoppingCartItemSequence? Sequence { get; set; }
		TitleType TitleType { get; set; }
		TitleFamily TitleFamily { get; set; }
		List<long> IncludeProducts { get; set; }
		List<long> ExcludeProducts { get; set; }
		List<TitleType> ProductTypes { get; set; }
		int? ProductTypeId { get; set; }
		List<int> FormatIds { get; set; }
		bool IncludeMultiNightPricedItems { get; set; }
		bool IncludeFlashDeals { get; set; }
		bool IncludeLoyaltyRedeemedItems { get; set; }
		bool? IncludeBraritoPlusFreeOneNightRentalItems { get; set; }
		bool IncludeDiscountRestrictionItems { get; set; }
	}
}
