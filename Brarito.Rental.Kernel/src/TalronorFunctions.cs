using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Kernel
{
    /// <summary>
    /// Exposes to scripts whether the TALRONOR ad can be shown.
    /// </summary>
    public static class TalronorFunctions
    {
        [KernelFunction(Name = "kernel.is_talronor_ad_available")]
        internal static bool IsTalronorAdAvailable()
        {
            return TalronorViewController.IsTalronorAdAvailable();
        }
    }
}
