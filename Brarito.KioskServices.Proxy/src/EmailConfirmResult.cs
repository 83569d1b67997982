using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.Personalization;

namespace Brarito.KioskServices.Proxy
{
    /// <summary>
    /// Plain result holder set by the caller; every flag defaults to false and every reference to
    /// null until assigned.
    /// </summary>
    public class EmailConfirmResult : IEmailConfirmResult
    {
        /// <summary>
        /// Indicates if the system was successful when confirming the email (and subscribing the customer, if applicable).
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// Indicates the errors returned from PersonalizationService.ConfirmEmail, if applicable.
        /// </summary>
        public ErrorList Errors { get; set; }
        
        /// <summary>
        /// Returns the mobile profile's Customer Profile Number from PersonalizationService.ConfirmEmail, if applicable.
        /// </summary>
        public string CustomerProfileNumber { get; set; }

        /// <summary>
        /// Returns the mobile profile's mobile phone number from PersonalizationService.ConfirmEmail, if applicable.
        /// </summary>
        public string MobilePhoneNumber { get; set; }

        /// <summary>
        /// Informs the rest of the system to prompt for perks early ID.
        /// </summary>
        public bool PromptForPerks { get; set; }

        /// <summary>
        /// Informs the rest of the system to prompt for early ID.
        /// </summary>
        public bool PromptForEarlyId { get; set; }

        /// <summary>
        /// Indicates if textClub is enabled.
        /// </summary>
        public bool TextClubEnabled { get; set; }

        /// <summary>
        /// Indicates if the newly registered kiosk profile has a verified email address and will not have to subsequently verify again.
        /// </summary>
        public bool? EmailVerified { get; set; }

        /// <summary>
        /// No default is assigned here, so an unset status is the enum's zero value rather than a
        /// deliberate choice.
        /// </summary>
        public ConfirmationStatus ConfirmationStatus { get; set; }
    }

    
}
