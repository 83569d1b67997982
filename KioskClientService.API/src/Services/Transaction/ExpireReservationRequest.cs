/*
 * Request naming, by reference number, the reservation to expire.
 */
using Newtonsoft.Json;

namespace KioskClientService.API.Services.Transaction
{
    public class ExpireReservationRequest : MessageBase
    {
        public long ReferenceNumber { get; set; }
    }
}
