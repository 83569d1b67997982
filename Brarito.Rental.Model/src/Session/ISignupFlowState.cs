/*
 * Flags recording which sign-up and opt-in offers this session has already presented.
 */
namespace Brarito.Rental.Model.Session
{
	public interface ISignupFlowState
	{
		bool MarketingOptInShown { get; set; }
		bool EmailOptInCampaignShown { get; set; }
		bool WasPerksSignupOfferPresented { get; set; }
		bool WasEarlyIdSignupPresented { get; set; }
	}
}
