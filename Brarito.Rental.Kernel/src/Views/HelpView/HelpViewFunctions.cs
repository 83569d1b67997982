/*
 * Exposes the kernel function "kernel.show_full_help_view", which hands both flags straight to
 * HelpViewController.ShowFullHelpView.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Kernel.Views.HelpView
{
    public class HelpViewFunctions
    {
        [KernelFunction(Name = "kernel.show_full_help_view")]
        internal static void ShowFullHelpView(bool allowFMA, bool restartTimer) => HelpViewController.ShowFullHelpView(allowFMA, restartTimer);
    }
}
