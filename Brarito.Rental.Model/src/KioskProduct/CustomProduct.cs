using Brarito.KioskEngine.ComponentModel;
using System;

namespace Brarito.Rental.Model.KioskProduct
{
	/// <summary>
	/// Provides the interface for passing custom product objects
	/// </summary>
	public interface IStarzSubscriptionProduct : ISubscriptionProduct, IKioskProduct
	{
		/// <summary>
		/// Offer start date
		/// </summary>
		DateTime EffectiveStartDate { get; set; }

		/// <summary>
		/// Offer end date
		/// </summary>
		DateTime EffectiveEndDate { get; set; }

		/// <summary>
		/// Header for browse offers
		/// </summary>
		string BrowseOfferHeader { get; }

		/// <summary>
		/// Description for browse offers
		/// </summary>
		string BrowseOfferDescription { get; }

		/// <summary>
		/// Button label for browse offers
		/// </summary>
		string BrowseOfferButton { get; }

		/// <summary>
		/// MBag product title
		/// </summary>
		string MyBagProductTitle { get; }

		/// <summary>
		/// MBag product description
		/// </summary>
		string MyBagProductDescription { get; }

		/// <summary>
		/// MBag offer header for CP list
		/// </summary>
		string MyBagOfferHeader { get; }

		/// <summary>
		/// MBag offer description for CP list
		/// </summary>
		string MyBagOfferDescription { get; }

		/// <summary>
		/// MBag offer subtext for CP list
		/// </summary>
		string MyBagOfferSubText { get; }

		/// <summary>
		/// Title
		/// </summary>
		string TitleText { get; }

		/// <summary>
		/// Title 2
		/// </summary>
		string TitleClause2Text { get; }

		/// <summary>
		/// Title 3
		/// </summary>
		string TitleClause3Text { get; }
		
		/// <summary>
		/// Paragraph 1
		/// </summary>
		string SubtitleText { get; }

		/// <summary>
		/// Paragraph 1 - asterisk
		/// </summary>
		string SubtitleAsteriskText { get; }

		/// <summary>
		/// Paragraph 1 - clause 2
		/// </summary>
		string SubtitleClause2Text { get; }

		/// <summary>
		/// Paragraph 2
		/// </summary>
		string Subtitle2Text { get; }

		/// <summary>
		/// Registered Trademark Symbol bullet.
		/// </summary>
		string RegisteredTrademarkSymbolBullet { get; }
		
		/// <summary>
		/// Bullet 1 text 1
		/// </summary>
		string Bullet1Text1 { get; }

		/// <summary>
		/// Bullet 1 text 2
		/// </summary>
		string Bullet1Text2 { get; }

		/// <summary>
		/// Bullet 2 text
		/// </summary>
		string Bullet2Text { get; }

		/// <summary>
		/// Bullet 3 text
		/// </summary>
		string Bullet3Text { get; }

		/// <summary>
		/// Left Title
		/// </summary>
		string LeftTitleText { get; }

		/// <summary>
		/// Right Title
		/// </summary>
		string RightTitleText { get; }

		/// <summary>
		/// Left Paragraph 1
		/// </summary>
		string LeftSubtitleText { get; }

		/// <summary>
		/// Right Paragraph 1
		/// </summary>
		string RightSubtitleText { get; }

		/// <summary>
		/// Left Paragraph 2
		/// </summary>
		string LeftSubtitle2Text { get; }

		/// <summary>
		/// Right Paragraph 2
		/// </summary>
		string RightSubtitle2Text { get; }

		/// <summary>
		/// Accept button text
		/// </summary>
		string AcceptButtonText { get; }

		/// <summary>
		/// Legal text
		/// </summary>
		string LegalText { get; }

		/// <summary>
		/// Display QR code url
		/// </summary>
		string DisplayQRCodeURL { get; }

		/// <summary>
		/// MBag QR code url
		/// </summary>
		string MyBagQRCodeURL { get; }

		/// <summary>
		/// Offer details QR code url
		/// </summary>
		string OfferDetailsQRCodeURL { get; }

		/// <summary>
		/// Terms and conditions
		/// </summary>
		string AcceptanceTerms { get; }

		/// <summary>
		/// True if there is at least one free trial offer
		/// </summary>
		bool IsFreeTrial { get; }

		/// <summary>
		/// True if there is at least one promotional offer
		/// </summary>
		bool IsPromotional { get; }

		/// <summary>
		/// List of offer periods
		/// </summary>
		System.Collections.Generic.IList<IStarzOfferPeriod> OfferPeriods { get; }

		/// <summary>
		/// Registered Trademark Symbol
		/// </summary>
		string RegisteredTrademarkSymbol { get; }

		/// <summary>
		/// Registered Trademark Symbol (New CP)
		/// </summary>
		string RegisteredTrademarkSymbolNewCP { get; }

		/// <summary>
		/// Registered Trademark Symbol Message
		/// </summary>
		string RegisteredTrademarkSymbolMessage { get; }

		/// <summary>
		/// Registered Trademark Symbol Message (New CP)
		/// </summary>
		string RegisteredTrademarkSymbolNewCPMessage { get; }
		
		/// <summary>
		/// Confirmation title 1 text
		/// </summary>
		string ConfirmationTitleText1 { get; }

		/// <summary>
		/// Confirmation title 2 text
		/// </summary>
		string ConfirmationTitleText2 { get; }

		/// <summary>
		/// Confirmation message 1 text
		/// </summary>
		string ConfirmationMessageText1 { get; }

		/// <summary>
		/// Confirmation message 2 text
		/// </summary>
		string ConfirmationMessageText2 { get; }

		/// <summary>
		/// Confirmation title 1 text (New CP)
		/// </summary>
		string ConfirmationNewCPTitleText1 { get; }

		/// <summary>
		/// Confirmation title 2 text (New CP)
		/// </summary>
		string ConfirmationNewCPTitleText2 { get; }

		/// <summary>
		/// Confirmation message 1 text (New CP)
		/// </summary>
		string ConfirmationNewCPMessageText1 { get; }

		/// <summary>
		/// Confirmation message 2 text (New CP)
		/// </summary>
		string ConfirmationNewCPMessageText2 { get; }

		/// <summary>
		/// Confirmation sub-message text (New CP)
		/// </summary>
		string ConfirmationNewCPSubMessageText { get; }
	}

	/// <summary>
	/// Billing cadence of an offer period. None is the zero value.
	/// </summary>
	public enum StarzBillingPeriod
	{
		None,
		Monthly,
		Yearly,
	}

	/// <summary>
	/// One stage in a subscription offer, with its length, price and benefits. SequenceNum sets
	/// display order.
	/// </summary>
	public interface IStarzOfferPeriod
	{
		/// <summary>
		/// The order of display for the offer period
		/// </summary>
		int SequenceNum { get; set; }
		
		/// <summary>
		/// The length of this offer period
		/// </summary>
		int PeriodLength { get; set; }

		/// <summary>
		/// The unit of the period length
		/// </summary>
		StarzPeriodUnit PeriodUnit { get; set; }

		/// <summary>
		/// True if this is a promotional price
		/// </summary>
		bool IsPromoPrice { get; set; }

		/// <summary>
		/// Offer period price
		/// </summary>
		decimal Price { get; set; }

		/// <summary>
		/// Offer period price display text
		/// </summary>
		string PriceText { get; }

		/// <summary>
		/// Tax rate for the store
		/// </summary>
		decimal TaxRate { get; set; }
		
		/// <summary>
		/// Whether this offer period is monthly, yearly, or not set
		/// </summary>
		StarzBillingPeriod BillingPeriod { get; set; }

		/// <summary>
		/// List containing all benefits associated with this offer period
		/// </summary>
		System.Collections.Generic.IList<IStarzBenefit> Benefits { get; }
	}

	/// <summary>
	/// One benefit attached to an offer period.
	/// </summary>
	public interface IStarzBenefit
	{
		/// <summary>
		/// The string id for this benefit
		/// </summary>
		string Id { get; set; }

		/// <summary>
		/// Description of the benefit
		/// </summary>
		string Description { get; set; }

		/// <summary>
		/// Quantity of the benefit
		/// </summary>
		int Quantity { get; set; }
		
		/// <summary>
		/// The time period that the benefit applies for
		/// </summary>
		StarzBenefitPeriod Period { get; set; }

		/// <summary>
		/// The type of benefit
		/// </summary>
		StarzBenefitType StarzBenefitType { get; set; }
	}

	/// <summary>
	/// How often a benefit renews. Unlimited means it has no period cap.
	/// </summary>
	public enum StarzBenefitPeriod
	{
		None,
		Monthly,
		Yearly,
		Unlimited,
	}

	public enum StarzBenefitType
	{
		None,
		PromoCode,
	}

	/// <summary>
	/// Unit for PeriodLength. Error marks a unit that could not be read.
	/// </summary>
	public enum StarzPeriodUnit
	{
		Day,
		Month,
		Year,
		Error
	}
}
