/*
 * Plain data holder for a customer's loyalty account: points balance and expiry, tier, contact
 * details, birthday and a sign-in error flag, with no logic.
 */
using Brarito.Rental.Model.Personalization;
using System;

namespace Brarito.Rental.Services.Personalization
{
    public class LoyaltySession : ILoyaltySession
    {
        public int PointsBalance { get; set; }
        public LoyaltyTiers LoyaltyTier { get; set; }
        public bool SignInError { get; set; }
        public string FirstName { get; set; }
        public string LoginEmail { get; set; }
        public string PhoneNumber { get; set; }
        public string PostalCode { get; set; }
        /// <summary>
        /// The birthday is kept as a nullable day and month, so either can be absent, and no year
        /// is stored.
        /// </summary>
        public int? BirthDayOfMonth { get; set; }
        public int? BirthMonth { get; set; }
        public string LoyaltyTierName { get; set; }
        public int LoyaltyTierCounter { get; set; }
        public int PointsExpiring { get; set; }
        public DateTime? PointsExpirationDate { get; set; }
        public string CustomerProfileNumber { get; set; }
    }
}
