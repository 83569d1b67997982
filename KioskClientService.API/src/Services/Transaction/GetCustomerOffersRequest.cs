/*
 * Request for a customer's offers, carrying card, cart, UTC offset, language and storefront event
 * type. Its Scrub returns indented JSON built from a deserialized copy passed through ScrubData.
 */
using System;
using KioskClientService.API.App;
using Newtonsoft.Json;
using CreditCard = KioskClientService.API.Services.Transaction.CreditCard;
namespace KioskClientService.API.Services.Transaction
{
    public class GetCustomerOffersRequest : MessageBase
    {
        public CreditCard CreditCard { get; set; }
        public ShoppingCart ShoppingCart { get; set; }
        public string UtcOffset { get; set; }
        public string Lang { get; set; }
        public string StorefrontEventType { get; set; }

        public override object Scrub()
        {
            try
            {
                var response = JsonConvert.DeserializeObject<ReconcileRequest>(JsonConvert.SerializeObject(this));
                response?.ScrubData();
                return JsonConvert.SerializeObject(response, Formatting.Indented);
            }
            catch (Exception e)
            {
                // Any failure in the round trip comes back as a message string instead of an
                // exception.
                return $"Exception in {nameof(GetCustomerOffersRequest)}.{nameof(Scrub)}: { e}";
            }
        }

        public override void ScrubData()
        {
            base.ScrubData();
            // Masks the card in place when one is present; otherwise only the base step runs.
            CreditCard?.ScrubData();
        }
    }
}
