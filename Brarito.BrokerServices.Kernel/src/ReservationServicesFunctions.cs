/*
 * Exposes a Lua-callable kernel function that asks the kiosk client service to cancel a
 * reservation, then queues the result back to the Lua callback.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Lua;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskClientService;

namespace Brarito.BrokerServices.Kernel
{
    internal static class ReservationServicesFunctions
    {
        [KernelFunction(Name = "kernel.resvsvcs_cancel")]
        internal static void Cancel(string storeNumber, long referenceNumber, string reasonCode, LuaFunction callback)
        {
            var callbackService = ServiceLocator.Instance.GetService<ICallbackService>();
            // Without a callback service, nothing is sent and the cancellation does not happen.
            if (callbackService == null)
                return;
            KioskServices.RemoteServiceCallback luaFunction = null;
            // The result reaches Lua only through the queue, as a table; a null callback still
            // cancels.
            if (callback != null)
                luaFunction = r => callbackService.EnqueueCallback(new ResultCallbackEntry { Function = callback, Parameters = new object[] { r.AsTable() } });
            ServiceLocator.Instance.GetService<IKioskClientService>().Transaction.CancelReservation(storeNumber, referenceNumber, reasonCode, luaFunction);
        }
    }
}
