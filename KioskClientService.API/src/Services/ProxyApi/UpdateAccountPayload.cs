/*
 * Request body for updating a customer account from a kiosk. It is checked by data annotations and
 * logged in a masked form through Scrub.
 */
using KioskClientService.API.App;
using KioskClientService.API.Validation;
using System;
using System.ComponentModel.DataAnnotations;

namespace KioskClientService.API.Services.ProxyApi
{
    public class UpdateAccountPayload : IMessageScrub
    {
        [NotDefault]
        public Guid MessageId { get; set; }
        /// <summary>
        /// The attribute caps this long at int.MaxValue, so larger ids fail validation, as do zero
        /// and negative values.
        /// </summary>
        [Range(1, int.MaxValue, ErrorMessage = "{0} is not within the valid range of {1} and {2}")]
        public long KioskId { get; set; }
        public string CustomerProfileNumber { get; set; }
        [Required]
        [EmailAddress]
        public string Email { get; set; }
        public string MobilePhoneNumber { get; set; }
        public string Pin { get; set; }
        public bool PunchcardOptin { get; set; }
        public bool TextClubOptin { get; set; }
        public AccountSourceType AccountSourceType { get; set; }
        public bool Replay { get; set; } = false;
        public object Scrub()
        {
            // Builds an anonymous object instead of serializing this. The profile number, email
            // and phone pass through the helper methods with arguments 1 and 1. A non-empty Pin
            // becomes "****", while a null or empty Pin passes unchanged.
            return new { MessageId, KioskId, CustomerProfileNumber = ObfuscationHelper.ObfuscateNumericData(CustomerProfileNumber, 1, 1), Email=ObfuscationHelper.ObfuscateStringData(Email,1,1),MobilePhoneNumber = ObfuscationHelper.ObfuscateNumericData(MobilePhoneNumber, 1, 1), Pin = string.IsNullOrEmpty(Pin) ? Pin : "****", PunchcardOptin, TextClubOptin, this.AccountSourceType, Replay }.ToJsonIndented();
        }
    }
}
