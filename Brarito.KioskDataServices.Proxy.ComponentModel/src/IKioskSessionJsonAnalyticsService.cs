namespace Brarito.KioskDataServices.Proxy.ComponentModel
{
    /// <summary>
    /// The service that sends kiosk sessions, queued as "AddKioskSessionJson" messages, to the kiosk data service.
    /// </summary>
    public interface IKioskSessionJsonAnalyticsService
    {
    }
}
