/*
 * Carries the fields of a customer profile login call and can produce a copy of itself for
 * logging, with its credential fields masked. Scrub round-trips the object through JSON to get a
 * separate instance, masks that copy through ScrubData, and returns it as indented JSON. The
 * request object itself keeps its values for sending. ScrubData runs the base masking first, then
 * replaces email, password, phone number and PIN with what the masking service from the service
 * locator returns.
 */
using System;
using DeviceService.ComponentModel;
using Newtonsoft.Json;
using Brarito.Core;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskClientService.CustomerProfile;
using Brarito.Rental.Services.KioskClientService.Transactions;
using Brarito.Rental.Services.App;

namespace Brarito.Rental.Services.KioskClientService.CustomerProfile
{
    public class CustomerProfileLoginRequest : MessageBase, ICustomerProfileLoginRequest, IMessageScrub
    {
        public string ActivityId { get; set; }

        public string EmailAddress { get; set; }

        public string Password { get; set; }

        public string PhoneNumber { get; set; }

        public bool IsEncrypted { get; set; }

        public string Pin { get; set; }

        public string CustomerProfileNumber { get; set; }

        public string LanguageCode { get; set; }

        public override object Scrub()
        {
            try
            {
                // Serializing and then deserializing builds an independent instance, so the
                // masking below changes only the copy and not the request that goes on the wire.
                var scrubbedRequest = JsonConvert.DeserializeObject<CustomerProfileLoginRequest>(JsonConvert.SerializeObject(this));
                scrubbedRequest?.ScrubData();
                return JsonConvert.SerializeObject(scrubbedRequest, Formatting.Indented);
            }
            catch (Exception ex)
            {
                // On any failure the exception text is returned in place of the JSON, so a caller
                // that logs the result gets a string instead of an exception.
                return string.Format("Exception in CustomerProfileLoginRequest.Scrub: {0}", ex);
            }
        }

        public override void ScrubData()
        {
            base.ScrubData();
            var obfuscationService = ServiceLocator.Instance.GetService<IObfuscationService>();
            // If no masking service is registered, the null-conditional sets these four fields to
            // null rather than leaving them unmasked. Email is passed different numeric arguments
            // from the other three fields.
            EmailAddress = obfuscationService?.ObfuscateStringData(EmailAddress, 1, 0);
            Password = obfuscationService?.ObfuscateStringData(Password, 0, 0);
            PhoneNumber = obfuscationService?.ObfuscateStringData(PhoneNumber, 0, 0);
            Pin = obfuscationService?.ObfuscateStringData(Pin, 0, 0);
        }
    }
}
