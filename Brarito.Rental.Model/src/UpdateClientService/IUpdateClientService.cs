using Brarito.Rental.Model.UpdateClientService.Configuration;
using Brarito.Rental.Model.UpdateClientService.KioskHealth;
using Brarito.Rental.Model.UpdateClientService.Reservation;

namespace Brarito.Rental.Model.UpdateClientService
{
    /// <summary>
    /// Client of the local update client service, which relays to the broker and configuration
    /// back ends.
    /// </summary>
    public interface IUpdateClientService
    {
        IUpdateClientServiceReservation Reservation { get; }

        IUpdateClientServiceKioskHealth KioskHealth { get; }

        IUpdateClientServiceConfiguration Configuration { get; }
    }
}
