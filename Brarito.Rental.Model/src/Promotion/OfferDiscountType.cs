/*
 * How an offer's discount is expressed, from fixed or percent amounts to free items and perks
 * signup.
 */
namespace Brarito.Rental.Model.Promotion
{
	public enum OfferDiscountType
	{
		Amount,
		AmountOffRent,
		Coupon,
		DealChange,
		DollarOff,
		ExtraDvd,
		ExtraEarnedRentalPoints,
		Free,
		FreeItem,
		FreeUpTo1,
		MoneyNeverPaid,
		MultiNightNight,
		PMNP,
		PartnershipDiscount,
		Percent,
		PercentOff,
		PerksSignup
	}
}
