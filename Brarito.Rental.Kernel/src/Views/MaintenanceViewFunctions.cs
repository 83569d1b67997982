/*
 * Lets scripts add, query and clear maintenance-mode reasons held by the application state
 * service, and report how long the kiosk has stayed in that mode. Every method looks up
 * IApplicationState through the service locator and does nothing, or reports false, when it is not
 * registered. The clear methods and the minutes update act only while maintenance mode is on.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Health;
using System;

namespace Brarito.Rental.Kernel.Views
{
    public static class MaintenanceViewFunctions
    {
        [KernelFunction(Name = "kernel.add_maintenance_mode_reason")]
        public static void AddMaintenanceModeReason(string source, string errorCode)
        {
            MaintenanceModeSource eSource;
            // The parse result is ignored. On failure, TryParse leaves eSource at the enum's
            // default value, so an unrecognised source string still reaches the check below.
            Enum.TryParse(source, out eSource);
            if (eSource == MaintenanceModeSource.None)
            {
                LogHelper.Instance.Log($"Error in MaintenanceViewFunctions.AddMaintenanceModeReason.  Invalid source: {source}");
            }

            // The reason is added even when the source was logged as None, because logging does
            // not stop the call.
            ServiceLocator.Instance.GetService<IApplicationState>()?.AddMaintenanceModeReason(eSource, errorCode);
        }

        [KernelFunction(Name = "kernel.is_in_maintenance_mode")]
        public static bool IsInMaintenanceMode()
        {
            // Comparing with true turns a missing service, which yields null, into false.
            return ServiceLocator.Instance.GetService<IApplicationState>()?.IsInMaintenanceMode == true;
        }

        [KernelFunction(Name = "kernel.clear_hal_maintenance_mode")]
        public static void ClearHalMaintenanceMode()
        {
            ClearMaintenanceMode(MaintenanceModeSource.Hal2);
        }

        [KernelFunction(Name = "kernel.clear_inventory_sync_maintenance_mode")]
        public static void ClearInventorySyncMaintenanceMode()
        {
            ClearMaintenanceMode(MaintenanceModeSource.InventorySync);
        }

        [KernelFunction(Name = "kernel.update_minutes_in_maintenance_mode")]
        public static void UpdateMinutesInMaintenanceMode(string value)
        {
            var applicationState = ServiceLocator.Instance.GetService<IApplicationState>();
            // The statistic is queued only when the state also reports a minutes source, and value
            // is forwarded unchanged as a string.
            if (applicationState != null && applicationState.IsInMaintenanceMode && applicationState.HasMinutesInMaintenanceModeSource)
            {
                var healthService = ServiceLocator.Instance.GetService<IHealthServices>();
                healthService?.EnqueueStatistic("MinutesInMaintenance", value);
            }
        }

        private static void ClearMaintenanceMode(MaintenanceModeSource source)
        {
            var applicationState = ServiceLocator.Instance.GetService<IApplicationState>();
            if (applicationState != null && applicationState.IsInMaintenanceMode)
            {
                // Only the given source's reason is removed, so other reasons can keep maintenance
                // mode on.
                applicationState.RemoveMaintenanceModeReason(source);
            }
        }
    }
}
