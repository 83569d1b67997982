/*
 * Defines the email confirmation request and response; each builds a copy with its personal fields
 * masked through the helper and returns that copy as indented JSON.
 */
using System;
using KioskClientService.API.App;
using KioskClientService.API.Models;
using KioskClientService.API.Services.HttpQueue;

namespace KioskClientService.API.Models
{
    public class EmailConfirmationPayload : IMessageScrub
    {
        public Guid MessageId { get; set; }
        public long KioskId { get; set; }
        public string Email { get; set; }
        public string AccountNumber { get; set; }
        public DateTime TransactionDate { get; set; }
        /// <summary>
        /// Returns indented JSON of a new payload and leaves this instance untouched. Email and
        /// AccountNumber are masked with different counts passed to the helper, and the other
        /// fields are copied as they are.
        /// </summary>
        public object Scrub()
        {
            return new EmailConfirmationPayload()
                {
                    MessageId = MessageId,
                    KioskId = KioskId,
                    Email = ObfuscationHelper.ObfuscateStringData(Email, 2, 2),
                    AccountNumber = ObfuscationHelper.ObfuscateStringData(AccountNumber, 3, 0),
                    TransactionDate = TransactionDate
                }
                .ToJsonIndented();
        }
    }

    /// <summary>
    /// Passes 200 to BaseResponse on construction, including for the copy built in Scrub, whose
    /// initializer then overwrites StatusCode with this instance's value.
    /// </summary>
    public class EmailConfirmationResponse : BaseResponse
    {
        public EmailConfirmationResponse() : base(200) { }

        public Guid MessageId { get; set; }
        public ConfirmationStatus ConfirmationStatus { get; set; }
        public string CustomerProfileNumber { get; set; }
        public string MobilePhoneNumber { get; set; }
        public bool PromptForPerks { get; set; }
        public bool PromptForEarlyId { get; set; }
        public bool TextClubEnabled { get; set; }
        public bool? EmailVerified { get; set; }
        /// <summary>
        /// Copies the base fields and flags unchanged and masks only CustomerProfileNumber and
        /// MobilePhoneNumber. Like the payload, it returns JSON text rather than the response
        /// object.
        /// </summary>
        public override object Scrub()
        {
            return new EmailConfirmationResponse()
                {
                    Success = Success,
                    Errors = Errors,
                    ResponseTime = ResponseTime,
                    StatusCode = StatusCode,
                    MessageId = MessageId ,
                    ConfirmationStatus = ConfirmationStatus,
                    CustomerProfileNumber = ObfuscationHelper.ObfuscateStringData(CustomerProfileNumber, 1, 1),
                    MobilePhoneNumber = ObfuscationHelper.ObfuscateStringData(MobilePhoneNumber, 1, 1),
                    PromptForPerks = PromptForPerks,
                    PromptForEarlyId = PromptForEarlyId,
                    TextClubEnabled = TextClubEnabled,
                    EmailVerified = EmailVerified
                }
                .ToJsonIndented();
        }
    }
}
