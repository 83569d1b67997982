/*
 * Reports, sets the timeout of, enables and disables the screen saver, with active and running
 * asked separately.
 */
namespace Brarito.KioskEngine.ComponentModel
{
    public interface IScreenSaverService
    {
        bool IsScreenSaverActive();
        bool IsScreenSaverRunning();
        int GetScreenSaverTimeout();
        void SetScreenSaverTimeout(int timeout);
        void DisableScreenSaver();
        void EnableScreenSaver();
    }
}
