/*
 * A cart line for a title product. The product's identity, type, rating, genres and disc details
 * are read-only here. Source, offer code, status, barcode and the pricing and loyalty records are
 * settable.
 */
using System;
using System.Collections.Generic;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Pricing;
using Brarito.Rental.Model.Loyalty;

namespace Brarito.Rental.Model.ShoppingCart
{
	public interface IRentalShoppingCartTitleItem : IBaseRentalShoppingCartItem
	{
		long ProductId { get; }
		long TitleRollupProductGroupId { get; }
		TitleType TitleType { get; }
		Ratings Rating { get; }
		DateTime MerchandiseDate { get; }
		List<Genres> Genres { get; }
		TitleFamily TitleFamily { get; }
		ItemSourceType SourceType { get; set; }
		bool MultiDisc { get; }
		int? DiscNumber { get; }
		string OfferCode { get; set; }
		string TivoQueryId { get; set; }
		List<string> PersonalizationTitleTags { get; set; }
		decimal PurchasePrice { get; }
		string SortName { get; }
		LineItemStatus Status { get; set; }
		string Barcode { get; set; }
		/// <summary>
		/// Settable, so the pricing record given to IRentalShoppingCart.AddTitleItem can be kept
		/// here or replaced later.
		/// </summary>
		IPricingRecord PricingRecord { get; set; }
		ILoyaltyPointsRecord LoyaltyPointsRecord { get; set; }
		ITitleProduct TitleProduct { get; }
		bool HasDeal { get; }
		bool IsBraritoPlusFreeOneNightRental { get; set; }
		int RentalPosition { get; set; }
	}
}
