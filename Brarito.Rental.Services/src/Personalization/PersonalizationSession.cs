/*
 * Per-customer session state for a logged-in kiosk user: profile identity, contact details, prompt
 * flags, offers, promo codes, and the loyalty and subscription sub-sessions.
 */
using Brarito.Rental.Model.Personalization;
using System.Collections.Generic;

namespace Brarito.Rental.Services.Personalization
{
    public class PersonalizationSession : IPersonalizationSession, ILoginEmailProvider
    {
        public string CustomerProfileNumber { get; set; }
        public string LoginEmailAddress { get; set; }
        public string FirstName { get; set; }        
        public bool IsLoggedIn { get; set; }
        public bool PromptForPerks { get; set; }
        public bool PromptForEarlyId { get; set; }
        public bool TextClubEnabled { get; set; }
        public string MobilePhoneNumber { get; set; }
        public bool IsCPNewInThisSession { get; set; }
        public ILoyaltySession LoyaltySession { get; set; }
        public IList<IRecommendedTitles> RecommendedTitles { get; set; }
        public StoredPromoCodeCollection StoredPromoCodes { get; set; }
        public IList<IAcceptedOffer> AcceptedOffers { get; set; }
        public string SelectedPromo { get; set; }
        public IBraritoPlusSession BraritoPlusSession { get; set; }
        public ISubscriptionData SubscriptionData { get; set; }

        /// <summary>
        /// Logging out clears only the login flag and the two sub-sessions. Profile number, email,
        /// phone, promo codes, accepted offers and subscription data stay set until the properties
        /// are overwritten.
        /// </summary>
        public void LogOut()
        {
            IsLoggedIn = false;
            LogOutLoyaltySession();            
            LogOutBraritoPlusSession();
        }

        /// <summary>
        /// Can also be called on its own to drop the loyalty session while the customer stays
        /// logged in.
        /// </summary>
        public void LogOutLoyaltySession()
        {
   
            LoyaltySession = null;
        }

        public void LogOutBraritoPlusSession()
        {
            BraritoPlusSession = null;
        }
        
    }
}
