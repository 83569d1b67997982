namespace Brarito.BrokerServices.Proxy.ComponentModel
{
    /// <summary>
    /// The kiosk's reservation services at the broker, found in ServiceLocator.
    /// </summary>
    public interface IReservationServices
    {
        bool CanSwitch();
        void Reset();
    }
}
