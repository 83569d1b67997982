/*
 * Defines a broker-registration request message whose scrubbed form is its own compact JSON text.
 */
namespace Brarito.Rental.Services.UpdateClientService.Reservation
{
    using Newtonsoft.Json;
    using Brarito.Rental.Model.UpdateClientService.Reservation;
    using Brarito.Rental.Services.KioskClientService.Transactions;

    public class RegisterWithBrokerServiceRequest : MessageBase, IRegisterWithBrokerServiceRequest
    {
        /// <summary>
        /// Scrub returns a string rather than the message object: single-line JSON with every
        /// null-valued property left out.
        /// </summary>
        public override object Scrub() => (object) JsonConvert.SerializeObject((object) this, Formatting.None, new JsonSerializerSettings()
        {
            NullValueHandling = NullValueHandling.Ignore
        });
    }
}
