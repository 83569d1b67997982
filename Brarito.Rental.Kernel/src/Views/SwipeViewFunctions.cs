/*
 * Hands the cancel and continue actions and the swipe view type string from the script to
 * SwipeViewController unchanged.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Kernel.Views
{
    public class SwipeViewFunctions
    {
        [KernelFunction(Name = "kernel.set_swipe_view_parameters")]
        public static void SetSwipeViewParameters(
            System.Action cancelAction,
            System.Action continueAction,
            string swipeViewType)
        {
            SwipeViewController.SetSwipeViewParameters(cancelAction, continueAction, swipeViewType);
        }
    }
}
