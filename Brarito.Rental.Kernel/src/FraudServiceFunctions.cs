/*
 * Forwards two fraud housekeeping calls from scripts to the fraud service: recording a clean-count
 * statistic, passed on as the same string, and clearing the image folder. Both calls do nothing
 * when the service is not registered.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Lua;
using Brarito.Rental.Model;

namespace Brarito.Rental.Kernel
{
    public class FraudServiceFunctions
    {
        [KernelFunction(Name = "kernel.send_fraud_clean_statistic")]
        internal static void SendFraudCleanStatistic(string count)
        {
            var fraudService = ServiceLocator.Instance.GetService<IFraudService>();
            fraudService?.AddToFraudStatistics(count);
        }

        [KernelFunction(Name = "kernel.clean_fraud_images")]
        internal static void CleanFraudImages()
        {
            var fraudService = ServiceLocator.Instance.GetService<IFraudService>();
            fraudService?.CleanImageFolder();
        }
    }
}
