using Brarito.HardwareServices.Proxy.ComponentModel;

// In the engine's namespace, which the health monitors import (they name the hardware service in full).
namespace Brarito.KioskEngine.ComponentModel
{
    /// <summary>
    /// The health monitors' form of the reset jobs, which hand the job id back by reference.
    /// </summary>
    public static class HardwareServiceExtensions
    {
        public static ErrorList PowerCycleRouter(this IHardwareService hardwareService, HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, ref string jobId)
        {
            return hardwareService.PowerCycleRouter(eventHandler, statusChangeHandler, out jobId);
        }

        public static ErrorList ResetTouchScreenController(this IHardwareService hardwareService, HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, ref string jobId)
        {
            return hardwareService.ResetTouchScreenController(eventHandler, statusChangeHandler, out jobId);
        }
    }
}
