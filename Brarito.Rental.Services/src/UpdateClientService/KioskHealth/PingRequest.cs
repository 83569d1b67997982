/*
 * Holds the settable fields of a kiosk health ping; UpdateClientServiceKioskHealth posts it as the
 * request body and copies its app name and message id into headers.
 */
using Brarito.Rental.Model.UpdateClientService.KioskHealth;
using System;

namespace Brarito.Rental.Services.UpdateClientService.KioskHealth
{
    public class PingRequest : IPingRequest
    {
        public Guid MessageId { get; set; }
        public long KioskId { get; set; }
        public string AppName { get; set; }
        public string UTCDate { get; set; }
        public string LocalDate { get; set; }
        public bool? SendToTable { get; set; }
    }
}
