/*
 * Loyalty account data of the signed-in customer: points balance, tier, contact details and
 * expiring points. The birthday is held as a nullable day and a nullable month, with no year.
 */
using System;

namespace Brarito.Rental.Model.Personalization
{
	public interface ILoyaltySession
	{
		int PointsBalance { get; set; }
		LoyaltyTiers LoyaltyTier { get; set; }
		bool SignInError { get; set; }
		string FirstName { get; set; }
		string LoginEmail { get; set; }
		string PhoneNumber { get; set; }
		string PostalCode { get; set; }
		int? BirthDayOfMonth { get; set; }
		int? BirthMonth { get; set; }
		string LoyaltyTierName { get; set; }
		int LoyaltyTierCounter { get; set; }
		int PointsExpiring { get; set; }
		DateTime? PointsExpirationDate { get; set; }
		string CustomerProfileNumber { get; set; }
	}
}
