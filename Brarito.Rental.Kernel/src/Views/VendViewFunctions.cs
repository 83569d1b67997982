/*
 * Lets scripts set and read the vend view animation through VendViewController. The animation type
 * travels as a string in both directions.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Kernel.Views
{
    public class VendViewFunctions
    {
        [KernelFunction(Name = "kernel.vend_view_show_animation")]
        public static void ShowAnimation(string stringVendViewAnimationType)
        {
            VendViewController.ShowAnimation(stringVendViewAnimationType);
        }

        [KernelFunction(Name = "kernel.vend_view_get_animation")]
        public static string GetAnimation()
        {
            return VendViewController.GetAnimation();
        }
    }
}
