/*
 * Registers a static method under a fixed kernel function name; it takes a no-button callback and
 * its body is empty.
 */
using System;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.Rental.Kernel.Views.IdleTimeoutMessageView {
    public class IdleTimeoutMessageViewFunctions {
        [ KernelFunction( Name = "kernel.configure_idle_timeout_message_view" ) ]
        internal static void ConfigureIdleTimeoutMessageView( Action noButtonAction ) {
        }
    }
}
