/*
 * Customer groups an offer is aimed at, including perks eligibility.
 */
namespace Brarito.Rental.Model.Promotion
{
	public enum CustomerSegmentType
	{
		Employee,
		MyProfile,
		PerksEligible,
		PerksEquivalentOffer,
		PerksIneligible
	}
}
