/*
 * Maps each kernel.screensaver* script function one to one onto IScreenSaverService and returns
 * the service's results unchanged. The service is looked up on every call and used directly, with
 * no null check, so it must be registered before scripts call any of these.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.Core;


namespace Brarito.KioskEngine.Kernel
{
    internal static class ScreenSaverFunctions
    {
        [KernelFunction(Name = "kernel.screensaverisactive")]
        internal static bool IsScreenSaverActive()
        {
            return ServiceLocator.Instance.GetService<IScreenSaverService>().IsScreenSaverActive();
        }

        [KernelFunction(Name = "kernel.screensaverisrunning")]
        internal static bool IsScreenSaverRunning()
        {
            return ServiceLocator.Instance.GetService<IScreenSaverService>().IsScreenSaverRunning();
        }

        [KernelFunction(Name = "kernel.screensavergettimeout")]
        internal static int GetScreenSaverTimeout()
        {
            return ServiceLocator.Instance.GetService<IScreenSaverService>().GetScreenSaverTimeout();
        }

        /// <summary>
        /// The timeout is passed through as a plain int, in whatever unit the service uses, and no
        /// range check is made here.
        /// </summary>
        [KernelFunction(Name = "kernel.screensaversettimeout")]
        internal static void SetScreenSaverTimeout(int timeout)
        {
            ServiceLocator.Instance.GetService<IScreenSaverService>().SetScreenSaverTimeout(timeout);
        }

        [KernelFunction(Name = "kernel.screensaverdisable")]
        internal static void DisableScreenSaver()
        {
            ServiceLocator.Instance.GetService<IScreenSaverService>().DisableScreenSaver();
        }

        [KernelFunction(Name = "kernel.screensaverenable")]
        internal static void EnableScreenSaver()
        {
            ServiceLocator.Instance.GetService<IScreenSaverService>().EnableScreenSaver();
        }
    }
}
