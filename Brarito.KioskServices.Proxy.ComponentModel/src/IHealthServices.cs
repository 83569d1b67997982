using System.Collections.Generic;

namespace Brarito.KioskServices.Proxy.ComponentModel
{
    /// <summary>
    /// The kiosk services' health reporting: 032's IHealthServices, and whether the health server is busy.
    /// </summary>
    public interface IHealthServices : Brarito.Rental.Model.Health.IHealthServices
    {
        bool IsServerBusy { get; set; }

        void UpdateOnlineStatus(IDictionary<string, object> response);

        void UpdateOnlineStatus(bool isServerBusy);
    }
}
