/*
 * State of the signed-in customer for one kiosk session. It links the loyalty, Brarito+ and
 * subscription sub-sessions with recommendations, stored promo codes and accepted offers.
 */
using System.Collections.Generic;

namespace Brarito.Rental.Model.Personalization
{
	public interface IPersonalizationSession
	{
		string CustomerProfileNumber { get; set; }
		string LoginEmailAddress { get; set; }
		string FirstName { get; set; }
		bool IsLoggedIn { get; set; }
		bool PromptForPerks { get; set; }
		bool PromptForEarlyId { get; set; }
		bool TextClubEnabled { get; set; }
		string MobilePhoneNumber { get; set; }
		bool IsCPNewInThisSession { get; set; }
		ILoyaltySession LoyaltySession { get; set; }
		IList<IRecommendedTitles> RecommendedTitles { get; set; }
		StoredPromoCodeCollection StoredPromoCodes { get; set; }
		IList<IAcceptedOffer> AcceptedOffers { get; set; }
		string SelectedPromo { get; set; }
		IBraritoPlusSession BraritoPlusSession { get; set; }
		ISubscriptionData SubscriptionData { get; set; }
		/// <summary>
		/// Three log-out calls: one for the whole session, and one each for only the loyalty part
		/// or only the Brarito+ part.
		/// </summary>
		void LogOut();
		void LogOutLoyaltySession();
		void LogOutBraritoPlusSession();
	}
}
