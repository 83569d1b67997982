/*
 * Carries a reconcile request's transaction data and builds a log-ready copy of it. Scrub
 * serializes the request to JSON and back to get a separate object, runs ScrubData on that copy so
 * the live request keeps its values, and returns the copy as indented JSON. Any exception yields a
 * message string instead.
 */
using KioskClientService.API.App;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace KioskClientService.API.Services.Transaction
{
    public class ReconcileRequest: MessageBase
    {
        public long? ReferenceNumber { get; set; }
        public bool Blocklisted { get; set; }
        public string Email { get; set; }
        public DateTimeOffset? TransactionDate { get; set; }
        public CreditCard CreditCard { get; set; }
        public long? ParentTransactionId { get; set; }
        public ShoppingCart ShoppingCart { get; set; }
        public bool IsOffline { get; set; }
        public bool PlayPassPromptAccepted { get; set; }
        public int PlayPassPointsEarned { get; set; }
        public string CustomerProfileNumber { get; set; }
        public string UtcOffset { get; set; }
        public List<DiscOfferCode> DiscOfferCodes { get; set; }
        public bool IsEarlyId { get; set; }
        public bool IsEarlyIdApple { get; set; }
        public bool IsEarlyIdGoogle { get; set; }
        public RedeemedOffer RedeemedCustomerOffer { get; set; }

        public override object Scrub()
        {
            try
            {
                // The JSON round trip copies only the members the serializer writes and reads, so
                // ScrubData below never alters this instance.
                var scrubbedRequest = JsonConvert.DeserializeObject<ReconcileRequest>(JsonConvert.SerializeObject(this));
                scrubbedRequest?.ScrubData();
                return JsonConvert.SerializeObject(scrubbedRequest, Formatting.Indented);
            }
            catch (Exception ex)
            {
                return $"Exception in ReconcileRequest.Scrub: {ex}";
            }
        }

        /// <summary>
        /// Runs the base clearing first, then replaces Email with the helper's output and lets a
        /// non-null CreditCard clear its own fields.
        /// </summary>
        public override void ScrubData()
        {
            base.ScrubData();
            Email = ObfuscationHelper.ObfuscateStringData(Email, 1, 0);
            CreditCard?.ScrubData();
        }
    }

    public class DiscOfferCode
    {
        public string Barcode { get; set; }
        public string OfferCode { get; set; }
    }

    public class RedeemedOffer
    {
        public long OfferId { get; set; }
        public long? CampaignId { get; set; }
        public long? StoredOfferId { get; set; }
    }
}
