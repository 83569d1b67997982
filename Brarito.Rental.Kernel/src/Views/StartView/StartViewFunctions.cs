/*
 * Exposes carousel reload and carousel membership checks to scripts by forwarding each call to
 * StartViewController.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Kernel.Views.StartView
{
    public static class StartViewFunctions
    {
        [KernelFunction(Name = "kernel.reload_carousel")]
        internal static void ReloadCarousel(bool force)
        {
            // force is passed through unchanged, and the controller decides what it alters.
            StartViewController.ReloadCarousel(force);
        }

        [KernelFunction(Name = "kernel.is_product_in_carousel")]
        internal static bool IsProductInCarousel(long productId)
        {
            return StartViewController.IsProductInCarousel(productId);
        }
    }
}
