/*
 * Lets scripts process finished hardware jobs and bring the registered hardware state up to date.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Services;
using System;

namespace Brarito.Rental.Kernel
{
    public class HardwareFunctions
    {
        [KernelFunction(Name = "kernel.process_hardware_results")]
        internal static void ProcessHardwareResults(string jobId, string jobName)
        {
            // Any exception from result processing is logged and swallowed, so the script that
            // made the call never sees it.
            try
            {

                HardwareHelper.ProcessResults(jobId, jobName);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("Unhandled Exception processing hardware results: ", ex);
            }
        }

        [KernelFunction(Name = "kernel.refresh_hardware_state")]
        internal static void RefreshHardwareState()
        {
            var hardwareState = ServiceLocator.Instance.GetService<IHardwareState>();

            if (hardwareState is null)
            {
                LogHelper.Instance.Log("Hardware State was not found.");
                return;
            }

            // The first call on an uninitialized state runs Initialize; later calls run Refresh
            // instead. A missing state is only logged.
            if (hardwareState.IsInitialized)
                hardwareState.Refresh();
            else
                hardwareState.Initialize();
        }
    }
}
