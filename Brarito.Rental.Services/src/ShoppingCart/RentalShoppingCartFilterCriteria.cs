/*
 * Carries the optional conditions for selecting cart items: a nullable action and sequence, title
 * type and family, product ids to include or exclude, product types, a product type id, format
 * ids, and flags for special kinds of items. It holds no logic. The Braritoplus flag is a nullable
 * bool, so it has three states where the other flags have two.
 */
using System;
using System.Collections.Generic;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.ShoppingCart;

namespace Brarito.Rental.Services.ShoppingCart
{
    public class RentalShoppingCartFilterCriteria : IRentalShoppingCartFilterCriteria
    {
        public RentalShoppingCartItemAction? Action { get; set; }
        public RentalShoppingCartItemSequence? Sequence { get; set; }
        public TitleType TitleType { get; set; }
        public TitleFamily TitleFamily { get; set; }
        public List<long> IncludeProducts { get; set; }
        public List<long> ExcludeProducts { get; set; }

        public List<TitleType> ProductTypes { get; set; }

        public int? ProductTypeId { get; set; }

        public List<int> FormatIds { get; set; }

        public bool IncludeMultiNightPricedItems { get; set; }

        public bool IncludeFlashDeals { get; set; }

        public bool IncludeLoyaltyRedeemedItems { get; set; }

        public bool? IncludeBraritoPlusFreeOneNightRentalItems { get; set; }

        public bool IncludeDiscountRestrictionItems { get; set; }
    }
}
