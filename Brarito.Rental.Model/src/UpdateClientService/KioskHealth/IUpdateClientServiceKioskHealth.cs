/*
 * Health pings to the update client service: SendPing takes a request with a message id, kiosk id,
 * app name, and UTC and local dates as strings. PingServiceInfo holds a ping interval and an
 * enabled flag.
 */
using System;
using System.Threading.Tasks;

namespace Brarito.Rental.Model.UpdateClientService.KioskHealth
{
    public interface IUpdateClientServiceKioskHealth
    {
        Task<PingResponse> SendPing(IPingRequest pingRequest);
    }

    public interface IPingRequest
    {
        Guid MessageId { get; set; }

        long KioskId { get; set; }

        string AppName { get; set; }

        string UTCDate { get; set; }

        string LocalDate { get; set; }

        bool? SendToTable { get; set; }
    }

    public class PingResponse : BaseResponse
    {
    }

    public class PingServiceInfo
    {
        public int PingInterval { get; set; }

        public bool Enabled { get; set; }
    }
}
