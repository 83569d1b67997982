/*
 * Describes a Starz subscription offer on top of the base subscription product. It holds its date
 * range, promotional flag, QR code links and ordered offer periods. The rest is screen text,
 * grouped by region for browsing, the bag, adding to the cart, checkout confirmation and the input
 * form. Only the constructor and IsFreeTrial hold logic: the constructor tags the subscription
 * type and starts an empty offer-period list, and IsFreeTrial derives from the inherited price.
 */
using System;
using System.Collections.Generic;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Profile;

namespace Brarito.Rental.Services.KioskProduct
{
    public class StarzSubscriptionProduct : SubscriptionProduct, IStarzSubscriptionProduct
    {
        public StarzSubscriptionProduct(Store store) : base(store)
        {
            // The type is fixed here so code holding a SubscriptionProduct can tell this is a
            // Starz offer.
            SubscriptionType = SubscriptionType.Starz;
            OfferPeriods = new List<IStarzOfferPeriod>();
        }

        public DateTime EffectiveStartDate { get; set; }
        public DateTime EffectiveEndDate { get; set; }
        public bool IsPromotional { get; set; }
        public string DisplayQRCodeURL { get; set; }
        public string MyBagQRCodeURL { get; set; }
        public string OfferDetailsQRCodeURL { get; set; }
        /// <summary>
        /// The list is created in the constructor and cannot be replaced from outside, so loaders
        /// add periods to this same instance.
        /// </summary>
        public IList<IStarzOfferPeriod> OfferPeriods { get; private set; }

        #region UI

        public string BrowseOfferHeader { get; set; }
        public string BrowseOfferDescription { get; set; }
        public string BrowseOfferButton { get; set; }
        public string MyBagProductTitle { get; set; }
        public string MyBagProductDescription { get; set; }
        public string MyBagOfferHeader { get; set; }
        public string MyBagOfferDescription { get; set; }
        public string MyBagOfferSubText { get; set; }

        #region AddSubscriptionToCart

        public string RegisteredTrademarkSymbol { get; set; }
        public string RegisteredTrademarkSymbolNewCP { get; set; }
        public string RegisteredTrademarkSymbolMessage { get; set; }
        public string RegisteredTrademarkSymbolNewCPMessage { get; set; }

        #endregion

        #region CheckoutComplete

        public string ConfirmationTitleText1 { get; set; }
        public string ConfirmationTitleText2 { get; set; }
        public string ConfirmationMessageText1 { get; set; }
        public string ConfirmationMessageText2 { get; set; }

        #region NewCP

        public string ConfirmationNewCPTitleText1 { get; set; }
        public string ConfirmationNewCPTitleText2 { get; set; }
        public string ConfirmationNewCPMessageText1 { get; set; }
        public string ConfirmationNewCPMessageText2 { get; set; }
        public string ConfirmationNewCPSubMessageText { get; set; }

        #endregion

        #endregion

        #region StarzInputWithForm

        public string TitleText { get; set; }
        public string TitleClause2Text { get; set; }
        public string TitleClause3Text { get; set; }
        public string LeftTitleText { get; set; }
        public string RightTitleText { get; set; }
        public string LeftSubtitleText { get; set; }
        public string RightSubtitleText { get; set; }
        public string LeftSubtitle2Text { get; set; }
        public string RightSubtitle2Text { get; set; }
        public string SubtitleText { get; set; }
        public string SubtitleAsteriskText { get; set; }
        public string SubtitleClause2Text { get; set; }
        public string Subtitle2Text { get; set; }
        public string RegisteredTrademarkSymbolBullet { get; set; }
        public string Bullet1Text1 { get; set; }
        public string Bullet1Text2 { get; set; }
        public string Bullet2Text { get; set; }
        public string Bullet3Text { get; set; }
        public string AcceptButtonText { get; set; }
        public string LegalText { get; set; }
        public string AcceptanceTerms { get; set; }

        #endregion
        #endregion

        public bool IsFreeTrial
        {
            // Depends only on the product-level Price from the base class, so zero-priced
            // promotional offer periods do not by themselves make this true.
            get { return Price == 0; }
        }
    }
}
