using Brarito.Rental.Model.Session;

namespace Brarito.Rental.Services.Session
{
    /// <summary>
    /// Represents the user signup flow
    /// </summary>
    public class SignupFlowState : ISignupFlowState
    {
        /// <summary>
        /// Gets or sets if the marketing opt-in screen has been displayed
        /// </summary>
        public bool MarketingOptInShown { get; set; }
        /// <summary>
        /// Gets or sets if the email opt-in screen has been displayed
        /// </summary>
        public bool EmailOptInCampaignShown { get; set; }
        /// <summary>
        /// Gets or sets if the Perks Signup Offer has been displayed
        /// </summary>
        public bool WasPerksSignupOfferPresented { get; set; }
        /// <summary>
        /// Gets or sets if the Early Identification Signup Offer has been displayed
        /// </summary>
        public bool WasEarlyIdSignupPresented { get; set; }
    }
}
