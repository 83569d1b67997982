namespace Brarito.Rental.Model.KioskHealth
{
    /// <summary>
    /// A monitored part of the kiosk that the kiosk health service starts, stops and restarts.
    /// </summary>
    public interface IKioskHealthItem
    {
        void Start();

        void Stop();

        void Restart();
    }
}
