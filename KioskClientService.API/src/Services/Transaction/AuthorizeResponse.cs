/*
 * Authorization response carrying customer profile data, rental limits and transaction outcome
 * flags, plus a masking path for output. Scrub serializes the response and deserializes a separate
 * copy. It masks that copy through ScrubData and returns it as indented JSON, so the response
 * object itself is unchanged.
 */
using System;
using System.Collections.Generic;
using KioskClientService.API.App;
using KioskClientService.API.Services.Logging;
using Newtonsoft.Json;
using Serilog;
namespace KioskClientService.API.Services.Transaction
{
    public class AuthorizeResponse : BaseResponse, IMessageScrub
    {
        /// <summary>
        /// Defaults the status code to 200; the other constructor passes a caller-chosen code
        /// through.
        /// </summary>
        public AuthorizeResponse() : base(200)
        {
        }
        public AuthorizeResponse(int statusCode) : base((statusCode))
        {
        }
        public Guid MessageId { get; set; }
        public string Email { get; set; }
        
        public long ReferenceNumber { get; set; }
        public string CustomerProfileLastName { get; set; }
        public string CustomerProfileFirstName { get; set; }
        public List<RentalLimit> Limits { get; set; }
        public bool HasProfile { get; set; }
        public string CustomerProfileNumber { get; set; }
        public ConfirmationStatus ConfirmationStatus { get; set; }
        public string AccountNumber { get; set; }
        public bool KioskTransactionSuccess { get; set; }
        public bool SubscriptionTransactionSuccess { get; set; }
        
        public override object Scrub()
        {
            try
            {
                var response = JsonConvert.DeserializeObject<AuthorizeResponse>(this.ToJson());
                response?.ScrubData();
                return response != null ? response.ToJsonIndented() : null;
            }
            catch (Exception e)
            {
                // Failures, including JSON errors, are returned as a message string with the
                // exception text instead of being thrown.
                return $"Exception in {nameof(AuthorizeResponse)}.{nameof(Scrub)}: { e}";
            }
        }

        public override void ScrubData()
        {
            base.ScrubData();
            // After the base step, the first name, last name and Email are masked with different
            // helper arguments. Any new personal field needs its own masking line here.
            CustomerProfileFirstName = ObfuscationHelper.ObfuscateStringData(CustomerProfileFirstName, 1, 0);
            CustomerProfileLastName = ObfuscationHelper.ObfuscateStringData(CustomerProfileLastName, 2, 0);
            Email = ObfuscationHelper.ObfuscateStringData(Email, 1, 0);
        }
    }

    /// <summary>
    /// One entry of Limits: a product type paired with its integer limit.
    /// </summary>
    public class RentalLimit
    {
        public string ProductType { get; set; }
        public int ProductLimit { get; set; }
    }
}
