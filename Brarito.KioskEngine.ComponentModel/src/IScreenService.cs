/*
 * Gives callers one call that closes the kiosk application.
 */
namespace Brarito.KioskEngine.ComponentModel
{
    public interface IScreenService
    {
        void CloseKioskApplication();
    }
}
