using Brarito.KioskEngine.Environment;
using Brarito.Rental.Model.Personalization;
using Brarito.Rental.Services.App;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.Core;

namespace Brarito.Rental.Services.KioskClientService.Loyalty
{
    /// <summary>
    /// Account update result; holds personal data and a temporary password, so log it through
    /// Scrub, never directly.
    /// </summary>
    internal class UpdateAccountResponse : IMessageScrub
    {
        /// <summary>
        /// Gets/Sets error message if any
        /// </summary>
        public string Error { get; set; }

        /// <summary>
        /// Gets/Sets the 12 digit customer number.
        /// </summary>
        public string CustomerProfileNumber { get; set; }

        /// <summary>
        /// Gets/Sets the mobile phone number used to sign up.
        /// </summary>
        public string MobilePhoneNumber { get; set; }

        /// <summary>
        /// Gets/Sets the temporary password setup for 1-click sign on.
        /// </summary>
        public string TempPassword { get; set; }

        /// <summary>
        /// Returns obfuscated object that is suitable for logging.
        /// </summary>
        /// <returns>Sanitized string has no personal data.</returns>
        public object Scrub()
        {
            // Each sensitive field keeps one character at each end and the rest is masked; Error
            // is logged as is.
            var helper = new ObfuscationHelper();
            var output = new
            {
                CustomerProfileNumber = helper.ObfuscateStringData(CustomerProfileNumber, 1, 1),
                MobilePhoneNumber = helper.ObfuscateStringData(MobilePhoneNumber, 1, 1),
                TempPassword = helper.ObfuscateStringData(TempPassword, 1, 1),
                Error
            };
            // Returns a pretty-printed JSON string, not the anonymous object, so callers can log
            // it directly.
            return output.ToJson().ToPrettyJson();
        }
    }
}
