/*
 * Plain data holders for a promotional offer during a rental session: browse position, chosen
 * product and offer, presented, accepted and signup flags, and what was shown. DiscOfferCode pairs
 * a barcode with an offer code.
 */
using Newtonsoft.Json;
using Brarito.Rental.Model.Browse;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Promotion;
using Brarito.Rental.Model.Session;
using System.Collections.Generic;

namespace Brarito.Rental.Services.Session
{
    public class PromoOfferState : IPromoOfferState
    {
        public int BrowsePageNumber { get; set; }
        public ITitleProduct SelectedProduct { get; set; }
        public CustomerOffer SelectedOffer { get; set; }
        public bool WasOfferPresented { get; set; }
        public bool WasOfferAccepted { get; set; }
        public bool WasPerksSignupCompleted { get; set; }
        /// <summary>
        /// These list properties have no initializer, so each stays null until a caller assigns it.
        /// </summary>
        public List<IKioskProduct> BrowseProductsShown { get; set; }
        public List<IBrowseItemModel> TTSBrowseItemModelsShown { get; set; }
        public List<IDiscOfferCode> DiscOfferCodes { get; set; }
    }

    public class DiscOfferCode : IDiscOfferCode
    {
        public string Barcode { get; set; }
        public string OfferCode { get; set; }
    }
}
