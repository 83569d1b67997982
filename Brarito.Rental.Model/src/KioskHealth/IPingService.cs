/*
 * Ping sender contract: an on/off flag, an interval, and an asynchronous send that yields a
 * PingResponse.
 */
using System.Threading.Tasks;
using Brarito.Rental.Model.UpdateClientService.KioskHealth;

namespace Brarito.Rental.Model.KioskHealth
{
    public interface IPingService
    {
        bool Enabled { get; }

        int PingInterval { get; }

        Task<PingResponse> SendPing();
    }
}
