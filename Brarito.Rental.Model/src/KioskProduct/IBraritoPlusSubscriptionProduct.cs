/*
 * Describes a Brarito Plus subscription offer. The product adds its offer screens' texts, a WPF
 * margin and box-art switches to the subscription fields, and holds a list of offer periods. Each
 * period sets a length in a unit, a price and tax rate, a billing cycle and the benefits it
 * grants. Each benefit gives a quantity per benefit period of one benefit type.
 */
using System.Collections.Generic;
using System.Windows;

namespace Brarito.Rental.Model.KioskProduct
{
	/// <summary>
	/// A Brarito Plus subscription offer with the texts and layout of its offer screens.
	/// </summary>
	public interface IBraritoPlusSubscriptionProduct : ISubscriptionProduct, IKioskProduct
	{
		bool IsPromotional { get; set; }
		/// <summary>
		/// The interface gives only a getter, so through it the list can be read or changed in
		/// place but never swapped for another list.
		/// </summary>
		IList<IBraritoPlusOfferPeriod> OfferPeriods { get; }
		Thickness MainStackPanelMargin { get; set; }
		string TitleText { get; set; }
		string SubtitleText { get; set; }
		string LegalText { get; set; }
		string MyBagProductDescription { get; set; }
		string Benefit1Header { get; set; }
		string Benefit1Detail { get; set; }
		string Benefit2Header { get; set; }
		string Benefit2Detail { get; set; }
		string Benefit3Header { get; set; }
		string Benefit3Detail { get; set; }
		bool ShowTopBoxArtDisplay { get; set; }
		bool ShowBottomBoxArtDisplay { get; set; }
		string AcceptanceTerms { get; set; }
	}

	public interface IBraritoPlusOfferPeriod
	{
		int SequenceNum { get; set; }
		int PeriodLength { get; set; }
		BraritoPlusPeriodUnit PeriodUnit { get; set; }
		bool IsPromoPrice { get; set; }
		decimal Price { get; set; }
		decimal TaxRate { get; set; }
		BraritoPlusBillingPeriod BillingPeriod { get; set; }
		IList<IBraritoPlusBenefit> Benefits { get; set; }
	}

	public interface IBraritoPlusBenefit
	{
		string Id { get; set; }
		string Description { get; set; }
		int Quantity { get; set; }
		BraritoPlusBenefitPeriod Period { get; set; }
		BraritoPlusBenefitType BraritoPlusBenefitType { get; set; }
	}

	public enum BraritoPlusBillingPeriod
	{
		/// <summary>
		/// None is the zero value, so a period whose billing period was never set reads as None.
		/// </summary>
		None,
		Monthly,
		Yearly
	}

	public enum BraritoPlusBenefitPeriod
	{
		None,
		Monthly,
		Yearly,
		Unlimited
	}

	/// <summary>
	/// The value is the benefit id sent with a redemption (BraritoPlusBenefitId).
	/// </summary>
	public enum BraritoPlusBenefitType
	{
		/// <summary>
		/// None is zero, so a benefit whose type was never set reads as None, not
		/// FreeOneNightRental.
		/// </summary>
		None,
		FreeOneNightRental
	}

	public enum BraritoPlusPeriodUnit
	{
		/// <summary>
		/// Day is the zero value, so an unset PeriodUnit reads as Day, not Error.
		/// </summary>
		Day,
		Month,
		Year,
		Error
	}
}
