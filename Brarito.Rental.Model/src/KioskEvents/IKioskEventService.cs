using Brarito.Rental.Model.KioskHealth;

namespace Brarito.Rental.Model.KioskEvents
{
    /// <summary>
    /// Collects kiosk events and sends them on with the health reports.
    /// </summary>
    public interface IKioskEventService : IKioskHealthItem
    {
        void AddEvent(KioskEvent kioskEvent);
    }
}
