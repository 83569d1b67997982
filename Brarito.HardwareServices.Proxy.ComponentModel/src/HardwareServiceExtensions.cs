using Brarito.KioskEngine.ComponentModel;

namespace Brarito.HardwareServices.Proxy.ComponentModel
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
