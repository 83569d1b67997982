/*
 * Bridges script calls for reservation authorization, pickup validation and pickup authorization
 * to the transaction API of the kiosk client service. Each method first looks up the callback
 * service and returns silently if it is missing, so no request is sent and the script's callback
 * never fires. Results arrive asynchronously and are not handed to the script directly. Instead,
 * each result is queued on the callback service as a ResultCallbackEntry, so the Lua function runs
 * later with the result converted to a Lua table.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.Lua;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskClientService;
using System;
using System.Collections.Generic;

namespace Brarito.Rental.Kernel
{
    public class TransactionServiceFunctions
    {
        [KernelFunction(Name = "kernel.merchsvcs_resvauthorize")]
        internal static void ReservationAuthorize(string sessionId, string customerProfileNumber, string referenceNumber,
            LuaFunction completeCallback)
        {
            var callbackService = ServiceLocator.Instance.GetService<ICallbackService>();
            if (callbackService == null)
                return;

            var reservationService = ServiceLocator.Instance.GetService<IKioskClientService>();
            var settingService = ServiceLocator.Instance.GetService<IConfiguration>();
            var kioskId = ServiceLocator.Instance.GetService<IStoreManager>()?.KioskId;
            // The reference number arrives from the script as a string and is parsed here, so a
            // non-numeric or out-of-range value throws before any request is sent. This result is
            // converted with AsTableExtended, unlike the AsTable used by the other two calls.
            reservationService.Transaction.ReservationAuthorize(sessionId, customerProfileNumber, long.Parse(referenceNumber), r => callbackService.EnqueueCallback(new ResultCallbackEntry
            {
                Function = completeCallback,
                Parameters = new[]
                {
                    r.AsTableExtended()
                }
            }));
        }

        [KernelFunction(Name = "kernel.merchsvcs_validatepickup")]
        internal static void ValidatePickup(string sessionId, string customerProfileNumber, LuaTable referenceNumbers,
            LuaFunction completeCallback)
        {
            var callbackService = ServiceLocator.Instance.GetService<ICallbackService>();
            if (callbackService == null)
                return;

            var convertedReferenceNumbers = new List<long>();
            // Each value of the Lua table is converted to a 64-bit integer and its keys are
            // ignored, so an empty table sends an empty list. A value that cannot be converted
            // throws before the service is called.
            foreach (var referenceNumber in referenceNumbers.Values)
            {
                convertedReferenceNumbers.Add(Convert.ToInt64(referenceNumber));
            }

            var kioskId = ServiceLocator.Instance.GetService<IStoreManager>()?.KioskId;
            var reservationService = ServiceLocator.Instance.GetService<IKioskClientService>();
            reservationService.Transaction.ValidatePickup(sessionId, convertedReferenceNumbers, r =>
                callbackService.EnqueueCallback(new ResultCallbackEntry
                {
                    Function = completeCallback,
                    Parameters = new[]
                    {
                        r.AsTable()
                    }
                }));
        }

        [KernelFunction(Name = "kernel.merchsvcs_pickupauthorize")]
        internal static void PickupAuthorize(string sessionId, string customerProfileNumber, long referenceNumber,
            bool cartWasModified, LuaFunction callback)
        {
            var callbackService = ServiceLocator.Instance.GetService<ICallbackService>();
            if (callbackService == null)
            {
                return;
            }

            var reservationService = ServiceLocator.Instance.GetService<IKioskClientService>();
            // Stays null when the script passes no callback. PickupAuthorize is still sent in that
            // case, with a null callback, and nothing is queued.
            RemoteServiceCallback redsCallback = null;
            if (callback != null)
            {
                // The reference number is placed before the result table, so the script receives
                // both the reference the result belongs to and the result itself.
                redsCallback = r =>
                                callbackService.EnqueueCallback(
                                    new ResultCallbackEntry
                                    {
                                        Function = callback,
                                        Parameters = new object[]
                                                    {
                                                        referenceNumber,
                                                        r.AsTable()
                                                    }
                                    });
            }
            reservationService.Transaction.PickupAuthorize(sessionId, customerProfileNumber, referenceNumber, cartWasModified, redsCallback);
        }
    }
}
