/*
 * Promo offer state for a session: the chosen product and offer, whether the offer was presented
 * and accepted, whether perks signup was completed, the browse page and shown lists, and the disc
 * offer codes.
 */
using System.Collections.Generic;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Promotion;
using Brarito.Rental.Model.Browse;

namespace Brarito.Rental.Model.Session
{
	public interface IPromoOfferState
	{
		int BrowsePageNumber { get; set; }
		ITitleProduct SelectedProduct { get; set; }
		CustomerOffer SelectedOffer { get; set; }
		bool WasOfferPresented { get; set; }
		bool WasOfferAccepted { get; set; }
		bool WasPerksSignupCompleted { get; set; }
		List<IKioskProduct> BrowseProductsShown { get; set; }
		List<IBrowseItemModel> TTSBrowseItemModelsShown { get; set; }
		List<IDiscOfferCode> DiscOfferCodes { get; set; }
	}
}
