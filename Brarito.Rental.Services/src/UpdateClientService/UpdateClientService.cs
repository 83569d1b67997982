/*
 * Groups the update-client service into three sub-clients: reservation, kiosk health and
 * configuration, each exposed only through its interface. The constructor creates one concrete
 * instance of each. The private setters keep those instances fixed for the object's lifetime, so
 * every caller of one UpdateClientService reaches each area through the same sub-client.
 */
namespace Brarito.Rental.Services.UpdateClientService
{
    using Brarito.Rental.Model.UpdateClientService.Configuration;
    using Brarito.Rental.Model.UpdateClientService.KioskHealth;
    using Brarito.Rental.Model.UpdateClientService.Reservation;
    using Brarito.Rental.Services.UpdateClientService.Configuration;
    using Brarito.Rental.Services.UpdateClientService.KioskHealth;
    using Brarito.Rental.Services.UpdateClientService.Reservation;

    public class UpdateClientService : Brarito.Rental.Model.UpdateClientService.IUpdateClientService
    {
        /// <summary>
        /// Each new UpdateClientService builds its own sub-clients; nothing here shares them
        /// between instances.
        /// </summary>
        public UpdateClientService()
        {
            this.Reservation = (IUpdateClientServiceReservation) new UpdateClientServiceReservation();
            this.KioskHealth = (IUpdateClientServiceKioskHealth) new UpdateClientServiceKioskHealth();
            this.Configuration = (IUpdateClientServiceConfiguration) new UpdateClientServiceConfiguration();
        }

        public IUpdateClientServiceReservation Reservation { get; private set; }

        public IUpdateClientServiceKioskHealth KioskHealth { get; private set; }

        public IUpdateClientServiceConfiguration Configuration { get; private set; }
    }
}
