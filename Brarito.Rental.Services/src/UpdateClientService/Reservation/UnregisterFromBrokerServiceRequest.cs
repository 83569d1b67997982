/*
 * Request body for leaving the broker, adding an app name and a reason to the fields inherited
 * from MessageBase.
 */
using Newtonsoft.Json;
using DeviceService.ComponentModel;
using Brarito.Rental.Model.UpdateClientService.Reservation;
using Brarito.Rental.Services.KioskClientService.Transactions;
using Brarito.Rental.Services.App;

namespace Brarito.Rental.Services.UpdateClientService.Reservation
{
    public class UnregisterFromBrokerServiceRequest : MessageBase, IUnregisterFromBrokerServiceRequest, IMessageScrub
    {
        public string AppName { get; set; }

        public string Reason { get; set; }

        /// <summary>
        /// Returns compact JSON of the whole object and leaves out null properties, so a null
        /// Reason produces no Reason key at all.
        /// </summary>
        public override object Scrub()
        {
            return JsonConvert.SerializeObject(this, Formatting.None, new JsonSerializerSettings()
            {
                NullValueHandling = NullValueHandling.Ignore
            });
        }
    }
}
