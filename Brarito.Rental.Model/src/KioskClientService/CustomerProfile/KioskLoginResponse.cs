using System;
using System.Collections.Generic;
using Brarito.Rental.Model.Personalization;

namespace Brarito.Rental.Model.KioskClientService.CustomerProfile
{
    /// <summary>
    /// The kiosk client service's answer to a customer login.
    /// </summary>
    public interface ICustomerProfileKioskLoginResponse
    {
        bool Success { get; }
        List<Error> Errors { get; }
        KioskLoginResponse Response { get; }
    }

    /// <summary>
    /// The signed-in customer: profile, loyalty, subscriptions, recommendations, stored promo codes and accepted
    /// offers, as the login route returns them.
    /// </summary>
    public class KioskLoginResponse
    {
        public KioskCustomer Customer { get; set; }
        public KioskLoyalty Loyalty { get; set; }
        public KioskSubscriptions Subscriptions { get; set; }
        public KioskRecommendedTitles Recommendations { get; set; }
        public List<KioskStoredPromoCode> PromoCodes { get; set; }
        public List<AcceptedOffer> AcceptedOffers { get; set; }

        /// <summary>
        /// Masks the customer's profile number, name, e-mail and phone for the log.
        /// </summary>
        public void ScrubData()
        {
            // The null-conditional call leaves a response that has no Customer unchanged. Loyalty,
            // subscription, promo and offer data are never masked.
            Customer?.ScrubData();
        }
    }

    public class KioskCustomer
    {
        public string CPN { get; set; }
        public string FirstName { get; set; }
        public string LoginEmail { get; set; }
        public string MobilePhoneNumber { get; set; }
        /// <summary>
        /// These flags are nullable, so null is a third state distinct from false, and callers must
        /// handle it.
        /// </summary>
        public bool? PromptForPerks { get; set; }
        public bool? PromptForEarlyId { get; set; }
        public bool? TextClubEnabled { get; set; }

        /// <summary>
        /// Overwrites the four strings on this instance, so the real values are gone from it
        /// afterwards. Call it only on an object whose values are no longer needed. The three
        /// prompt flags are left as they were.
        /// </summary>
        public void ScrubData()
        {
            var helper = new Brarito.Core.ObfuscationHelper();
            // The profile number and the phone are passed the arguments 1, 1, and the name and
            // e-mail are passed 1, 0. Keep this pairing when adding fields.
            CPN = helper.ObfuscateStringData(CPN, 1, 1);
            FirstName = helper.ObfuscateStringData(FirstName, 1, 0);
            LoginEmail = helper.ObfuscateStringData(LoginEmail, 1, 0);
            MobilePhoneNumber = helper.ObfuscateStringData(MobilePhoneNumber, 1, 1);
        }
    }

    public class KioskLoyalty
    {
        public bool LoyaltySystemOnline { get; set; }
        public bool IsEnrolled { get; set; }
        public int PointBalance { get; set; }
        public string CurrentTier { get; set; }
        public int CurrentTierCounter { get; set; }
        public int PointsExpiring { get; set; }
        public DateTime? PointsExpirationDate { get; set; }
    }

    public class KioskSubscriptions
    {
        public List<string> EligibleSubscriptionPlanIds { get; set; }
        public List<KioskSubscription> ExistingSubscriptions { get; set; }
    }

    public class KioskSubscription
    {
        /// <summary>
        /// CustomerSubscriptionId and CampaignId are long here, while
        /// KioskStoredPromoCode.CampaignId is an int.
        /// </summary>
        public long CustomerSubscriptionId { get; set; }
        public string SubscriptionId { get; set; }
        public string SubscriptionPlanId { get; set; }
        public long CampaignId { get; set; }
        public string SubscriptionTier { get; set; }
        public DateTime? EndDate { get; set; }
        public string status { get; set; }
        public List<KioskBenefitUsage> BenefitUsages { get; set; }
    }

    public class KioskBenefitUsage
    {
        public string BenefitId { get; set; }
        public int Issued { get; set; }
        public int Used { get; set; }
    }

    public class KioskRecommendedTitles
    {
        public string QueryId { get; set; }
        public string OfferCode { get; set; }
        public List<KioskTitleInfo> Products { get; set; }
    }

    public class KioskTitleInfo
    {
        public string Id { get; set; }
        public string Type { get; set; }
        public List<string> Tags { get; set; }
    }

    public class KioskStoredPromoCode
    {
        public string Code { get; set; }
        public int CampaignId { get; set; }
        public string CampaignName { get; set; }
        public string PromotionUsage { get; set; }
        public string RedemptionType { get; set; }
        /// <summary>
        /// ExpirationDate is non-nullable, so an unset date reads as DateTime.MinValue, while
        /// DaysUntilExpiration below can be null.
        /// </summary>
        public DateTime ExpirationDate { get; set; }
        public string ExpirationText { get; set; }
        public int? DaysUntilExpiration { get; set; }
    }
}
