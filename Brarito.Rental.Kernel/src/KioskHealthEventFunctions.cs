/*
 * Lets Lua report Arcus reset events to the IArcusHealth service and check whether Arcus reset
 * handling is turned on in configuration.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.KioskHealth;
using Brarito.Rental.Services.Configuration;

namespace Brarito.Rental.Kernel
{
    /// <summary>
    /// Provides kiosk health kernel functions to the global LUA interpreter.
    /// </summary>
    public static class KioskHealthEventFunctions
    {
        [KernelFunction(Name = "kernel.notify_arcus_reset")]
        internal static void NotifyArcusReset(string resetType)
        {
            IArcusHealth arcusHealth = Core.ServiceLocator.Instance.GetService<IArcusHealth>();
            // The service is used without a null check, so if IArcusHealth is not registered, this
            // throws into the Lua caller.
            arcusHealth.EventOccurred(resetType);
        }

        [KernelFunction(Name = "kernel.is_arcus_reset_enabled")]
        internal static bool IsArcusResetEnabled()
        {
            // Reads the current configuration on every call, so Lua sees changes whenever
            // Configuration.Instance.Current changes.
            return Configuration.Instance.Current.KioskHealth.ArcusActive;
        }
    }
}
