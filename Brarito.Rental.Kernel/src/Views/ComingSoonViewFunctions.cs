/*
 * Tells scripts, through a kernel function, whether coming-soon titles exist by asking
 * ComingSoonViewController directly.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Kernel.Views
{
    public class ComingSoonViewFunctions
    {
        [KernelFunction(Name = "kernel.has_coming_soon_titles")]
        internal static bool HasComingSoonTitles()
        {
            return ComingSoonViewController.HasComingSoonTitles();
        }
    }
}
