/*
 * Kernel entry points for the checkout flow. Most calls forward to the same-named class in
 * Brarito.Rental.Services.Controllers. Those calls are fully qualified because the unqualified
 * name would resolve to this class. Two functions do their own work: one shows a general message
 * view with the authorization text, and one turns a Lua table of vend results into VendResult
 * objects before handing them to the controller.
 */
using Brarito.Core;
using Brarito.HardwareServices.Proxy.ComponentModel;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Lua;
using Brarito.Rental.Services;
using Brarito.Rental.Services.Controllers;
using Brarito.Rental.UI.Models;
using System;
using System.Collections.Generic;
using Resources = Brarito.Rental.UI.Properties.Resources;

namespace Brarito.Rental.Kernel
{
    public class CheckoutFunctions
    {
        [KernelFunction(Name = "kernel.show_reservation_details_view")]
        internal static void ShowReservationDetailsView(Action continueReservationPickupCallback)
        {
            Brarito.Rental.Services.Controllers.CheckoutFunctions.ShowReservationDetailsView(continueReservationPickupCallback);
        }

        [KernelFunction(Name = "kernel.device_service_report_auth_result")]
        internal static void DeviceServiceReportAuthorizeResult(bool authorizeSuccessful)
        {
            Brarito.Rental.Services.Controllers.CheckoutFunctions.ReportAuthorizeResultToDeviceService(authorizeSuccessful);
        }

        [KernelFunction(Name = "kernel.show_authorizing_message")]
        internal static void ShowAuthorizingMessage()
        {
            // The UI culture is set before the resource string is read, so the message text is
            // taken for that culture.
            OrchestrationService.SetCurrentUICulture();

            // The view is told neither to disable the idle timer on entry nor to re-enable it on
            // leave.
            var viewModel = new GeneralMessageViewModel { DisableIdleTimerOnEnter = false, EnableIdleTimerOnLeave = false, MessageText = Resources.authorization_message };
            OrchestrationService.ViewShow("general_message_view", viewModel);
        }

        [KernelFunction(Name = "kernel.regular_checkout_preposition_vend_complete")]
        internal static void RegularCheckoutPrepositionVendComplete(LuaTable vendResults)
        {
            if (vendResults != null)
            {
                // An empty table raises a hardware alert and a log entry, but processing continues
                // and the controller still receives an empty list.
                if ((vendResults.Values?.Count ?? 0) <= 0)
                {
                    ServiceLocator.Instance.GetService<IHardwareAlertManagerService>()?.SendAlert("HardwareError",
                         "CheckoutFunctions.RegularCheckoutPrepositionVendComplete",
                         "vendResults empty",
                         errorCode: "PrepositionVendResultsEmpty");
                    LogHelper.Instance.Log("CheckoutFunctions.RegularCheckoutPrepositionVendComplete vendResults empty, Alert sent");
                }

                List<VendResult> prepVends = new List<VendResult>();
                foreach (var val in vendResults.Values)
                {
                    // Entries that are not tables are skipped, and a missing barcode or status
                    // becomes null. For example, {{barcode="X1", status="ok"}, 7} yields one
                    // VendResult.
                    if (val is LuaTable)
                    {
                        LuaTable vend = val as LuaTable;

                        var v = new VendResult
                        {
                            barcode = vend["barcode"]?.ToString(),
                            status = vend["status"]?.ToString()
                        };
                        prepVends.Add(v);
                    }
                }

                Brarito.Rental.Services.Controllers.CheckoutFunctions.RegularCheckoutPrepositionVendComplete(prepVends);
            }
            else
            {
                // A null table is only logged, and the controller is not called.
                LogHelper.Instance.Log("RegularCheckoutPrepositionVendComplete: Vend result must not be null.");
            }
        }
    }
}
