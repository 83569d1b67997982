/*
 * Tracks cart upsells per TitleType: a do-not-show flag, whether the dialog is needed, and upsell
 * items. Callers add missing items, reject or remove undecided ones, record an answer by original
 * product id, or find an item by its cart line.
 */
using System.Collections.Generic;
using Brarito.Rental.Model.KioskProduct;

namespace Brarito.Rental.Model.ShoppingCart
{
	public interface IUpsellInfo
	{
		bool GetDoNotShowAgain(TitleType titleType);
		void SetDoNotShowAgain(TitleType titleType, bool value);
		IList<IUpsellItem> Items { get; }
		bool GetDialogNeedsToBeShown(TitleType titleType);
		void AddMissingUpsellItems(TitleType originalTitleType);
		void RejectUndecidedUpsellItems();
		void RemoveUndecidedUpsellItems();
		void SetUpsellOffer(long originalProductId, UpsellItemOfferResponse offerResponse);
		IUpsellItem GetUpsellItemByRentalShoppingCartItem(IRentalShoppingCartTitleItem rentalShoppingCartItem);
	}
}
