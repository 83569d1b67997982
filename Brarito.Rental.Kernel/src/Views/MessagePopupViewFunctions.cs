/*
 * Passes script requests to show, hide and query the message popup on to
 * MessagePopupViewController. The timeout and continue actions supplied by the script are handed
 * to the view unchanged. For a backward-inserted return, the configuration decides between the
 * animated disc return view and the plain popup. Hiding takes an optional flag, and a separate
 * call stops the popup timer without hiding the popup.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Services.Controllers;
using System;

namespace Brarito.Rental.Kernel.Views
{
    public class MessagePopupViewFunctions
    {
        [KernelFunction(Name = "kernel.show_message_popup_view_hardware_error")]
        internal static void ShowMessagePopupViewHardwareError(Action timeOutAction, Action continueAction)
        {
            MessagePopupViewController.ShowMessagePopupViewHardwareError(timeOutAction, continueAction);
        }

        [KernelFunction(Name = "kernel.show_message_popup_view_return_backward_inserted")]
        internal static void ShowMessagePopupViewReturnBackwardInserted(Action timeOutAction,
            Action continueAction)
        {
            var configService = ServiceLocator.Instance.GetService<IConfiguration>();

            // When the configuration service is missing, the comparison with true is false and the
            // plain popup is shown. The same two actions go to whichever view is chosen.
            if (configService?.AnimatedDiscReturnEnabled == true)
            {
                AnimatedDiscReturnViewController.ShowAnimatedDiscReturnView(timeOutAction, continueAction);
            }
            else
            {
                MessagePopupViewController.ShowMessagePopupViewReturnBackwardInserted(timeOutAction, continueAction);
            }
        }

        [KernelFunction(Name = "kernel.show_message_popup_view_return_unrecognized_barcode")]
        internal static void ShowMessagePopupViewReturnUnrecognizedBarcode(Action timeOutAction, Action continueAction)
        {
            MessagePopupViewController.ShowMessagePopupViewReturnUnrecognizedBarcode(timeOutAction, continueAction);
        }

        [KernelFunction(Name = "kernel.show_message_popup_view_vend_error")]
        internal static void ShowMessagePopupViewVendError(Action timeOutAction, Action continueAction)
        {
            MessagePopupViewController.ShowMessagePopupViewVendError(timeOutAction, continueAction);
        }

        [KernelFunction(Name = "kernel.hide_message_popup_view")]
        internal static void HideMessagePopupView(bool? popOnly)
        {
            // A null popOnly and false both pass false, and only an explicit true passes true.
            MessagePopupViewController.HideMessagePopupView(popOnly.HasValue && popOnly.Value);
        }

        [KernelFunction(Name = "kernel.is_message_popup_view_showing")]
        internal static bool IsMessagePopupViewShowing()
        {
            // The answer comes straight from the controller, with no lookup here.
            return MessagePopupViewController.IsMessagePopupViewShowing();
        }

        [KernelFunction(Name = "kernel.message_popup_view_stop_timer")]
        internal static void MessagePopupViewStopTimer()
        {
            MessagePopupViewController.MessagePopupViewStopTimer();
        }
    }
}
