using System;

namespace Brarito.Rental.Model.Health
{
    /// <summary>
    /// The kiosk's health reporting: alerts and the properties queued for the next health report.
    /// </summary>
    public interface IHealthServices
    {
        void EnqueueProperty(string name, string value);

        void SendAlert(string kioskId, string alertType, string subType, string message, DateTime time, string details);
    }
}
