using KioskClientService.API.App;
using Newtonsoft.Json;
using System;

namespace KioskClientService.API.Services.Transaction
{
    /// <summary>
    /// A reservation pickup sent by the kiosk; PickupDateTime is filled in by the service, not the
    /// kiosk.
    /// </summary>
    public class ReservationPickupRequest : MessageBase
    {
        public long? ReferenceNumber { get; set; }
        public bool Blocklisted { get; set; }
        public string Email { get; set; }
        public CreditCard CreditCard { get; set; }
        public ShoppingCart ShoppingCart { get; set; }
        public string CustomerProfileNumber { get; set; }
        /// <summary>
        /// Used for cart modified scenario when pick up the reservation
        /// </summary>
        public bool CartWasModified { get; set; }
        public bool IsEarlyId { get; set; }
        public bool IsEarlyIdApple { get; set; }
        public bool IsEarlyIdGoogle { get; set; }
        public RedeemedOffer RedeemedCustomerOffer { get; set; }

        /// <summary>
        /// It is not provided by the kiosk, we need to get/calculate it when we process the pick up reservation
        /// </summary>
        public DateTime PickupDateTime { get; set; }
      

        public override object Scrub()
        {
            try
            {
                // Scrubbing runs on a JSON copy so the request being processed keeps its Email and
                // card intact.
                var scrubbedRequest = JsonConvert.DeserializeObject<ReservationPickupRequest>(JsonConvert.SerializeObject(this));
                scrubbedRequest?.ScrubData();
                return JsonConvert.SerializeObject(scrubbedRequest, Formatting.Indented);
            }
            catch (Exception ex)
            {
                // Scrub is used for logging, so errors come back as text and are never thrown.
                return $"Exception in ReservationPickupRequest.Scrub: {ex}";
            }
        }

        /// <summary>
        /// Same masking as ReconcileRequest: base fields, then Email, then the card when one is
        /// present.
        /// </summary>
        public override void ScrubData()
        {
            base.ScrubData();
            Email = ObfuscationHelper.ObfuscateStringData(Email, 1, 0);
            CreditCard?.ScrubData();
        }
    }
}
