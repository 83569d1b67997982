namespace Brarito.Rental.Model.KioskHealth
{
    /// <summary>
    /// The rental application's health checks; KioskFunctionCheck reports the kiosk's function check (hardware
    /// tests and drivers) when the application starts.
    /// </summary>
    public interface IRentalHealthService
    {
        void KioskFunctionCheck();
    }
}
