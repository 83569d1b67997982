/*
 * Request that identifies a reservation by reference number and gives a reason code for cancelling
 * it.
 */
using Newtonsoft.Json;

namespace KioskClientService.API.Services.Transaction
{
    public class CancelReservationRequest : MessageBase
    {
        public long ReferenceNumber { get; set; }
        public string ReasonCode { get; set; }
    }
}
