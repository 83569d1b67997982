/*
 * Exposes three return-flow operations to Lua scripts under kernel.* names, each forwarding its
 * arguments unchanged to the matching static method of the services-layer ReturnFunctions
 * controller.
 */
using System;
using JetBrains.Annotations;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Kernel
{
    /// <summary>
    /// Marks the class as used even though no code references it directly.
    /// </summary>
    [UsedImplicitly]
    public class ReturnFunctions
    {
        [KernelFunction(Name = "kernel.show_machine_full_warning")]
        internal static void ShowMachineFullWarning()
        {
            Services.Controllers.ReturnFunctions.ShowMachineFullWarning();
        }

        [KernelFunction(Name = "kernel.is_valid_barcode")]
        internal static bool IsValidBarcode(string barcode)
        {
            return Services.Controllers.ReturnFunctions.IsValidBarcode(barcode);
        }

        [KernelFunction(Name = "kernel.show_return_complete_view_with_promo_check")]
        internal static void ShowReturnCompleteViewWithPromoCheck(string barcode, Action closeAction)
        {
            Services.Controllers.ReturnFunctions.ShowReturnCompleteViewWithPromoCheck(barcode, closeAction);
        }
    }
}
