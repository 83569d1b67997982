/*
 * Lets scripts drive shopping sessions through IShoppingSessionService in two styles. The
 * functions without a "2" act on one fixed session id and forward to the functions with a "2".
 * Those take an explicit session id, look the session up, and act on the session or its cart.
 * Every function returns silently when the service is missing or the id matches no session, so
 * that kind of failure is never reported to the script.
 */
using System;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Core;

namespace Brarito.KioskEngine.Kernel
{
    internal static class ShoppingSessionFunctions
    {
        /// <summary>
        /// This is the fixed id used by the legacy functions. StartNewSession passes it to the
        /// service when starting, so the later legacy calls can find that session by the same id.
        /// </summary>
        internal const string LegacyActiveSessionId = "__active__";

        [KernelFunction(Name = "kernel.sessionstartnew")]
        internal static void StartNewSession(string storeNumber)
        {
            IShoppingSessionService service = ServiceLocator.Instance.GetService<IShoppingSessionService>();
            if (service == null)
                return;
            service.StartNewSession(storeNumber, LegacyActiveSessionId);
        }

        [KernelFunction(Name = "kernel.sessionaddevent")]
        internal static void AddNewEvent(string type, string description)
        {
            // Each legacy function forwards to its overload with the fixed id. For example,
            // sessionaddevent(t, d) behaves like sessionaddevent2("__active__", t, d).
            AddNewEvent(LegacyActiveSessionId, type, description);
        }

        [KernelFunction(Name = "kernel.sessionsetpostalcode")]
        internal static void SetPostalCode(string postalCode)
        {
            SetPostalCode(LegacyActiveSessionId, postalCode);
        }

        [KernelFunction(Name = "kernel.sessionsetemail")]
        internal static void SetEmail(string email)
        {
            SetEmail(LegacyActiveSessionId, email);
        }

        [KernelFunction(Name = "kernel.sessionend")]
        internal static void SessionEnd()
        {
            SessionEnd(LegacyActiveSessionId);
        }

        [KernelFunction(Name = "kernel.sessionsetcarttype")]
        internal static void SessionSetCartType(string type)
        {
            SessionSetCartType(LegacyActiveSessionId, type);
        }

        /// <summary>
        /// Passes null instead of the fixed id and returns the id the service gives back. It
        /// returns null when no service is registered. Scripts keep the returned id for the
        /// functions ending in "2".
        /// </summary>
        [KernelFunction(Name = "kernel.sessionstartnew2")]
        internal static string StartNewSession2(string storeNumber)
        {
            IShoppingSessionService service = ServiceLocator.Instance.GetService<IShoppingSessionService>();
            string sessionId = (string)null;
            if (service != null)
                sessionId = service.StartNewSession(storeNumber, null);
            return sessionId;
        }

        [KernelFunction(Name = "kernel.sessionaddevent2")]
        internal static void AddNewEvent(string sessionId, string type, string description)
        {
            IShoppingSessionService service = ServiceLocator.Instance.GetService<IShoppingSessionService>();
            if (service == null)
                return;
            IShoppingSession session = service.GetSession(sessionId);
            if (session == null)
                return;
            // As with the cart type below, ShoppingSessionEventType.Other is the fallback value
            // passed to the parser.
            session.AddEvent(
                Enum<ShoppingSessionEventType>.ParseIgnoringCase(type, ShoppingSessionEventType.Other), description);
        }

        [KernelFunction(Name = "kernel.sessionsetpostalcode2")]
        internal static void SetPostalCode(string sessionId, string postalCode)
        {
            IShoppingSessionService service = ServiceLocator.Instance.GetService<IShoppingSessionService>();
            if (service == null)
                return;
            IShoppingSession session = service.GetSession(sessionId);
            if (session == null)
                return;
            // The postal code and email are set on the session's shopping cart, not on the session
            // itself, and neither is validated here.
            session.ShoppingCart.SetPostalCode(postalCode);
        }

        [KernelFunction(Name = "kernel.sessionsetemail2")]
        internal static void SetEmail(string sessionId, string email)
        {
            IShoppingSessionService service = ServiceLocator.Instance.GetService<IShoppingSessionService>();
            if (service == null)
                return;
            IShoppingSession session = service.GetSession(sessionId);
            if (session == null)
                return;
            session.ShoppingCart.SetEmail(email);
        }

        [KernelFunction(Name = "kernel.sessionend2")]
        internal static void SessionEnd(string sessionId)
        {
            IShoppingSessionService service = ServiceLocator.Instance.GetService<IShoppingSessionService>();
            if (service == null)
                return;
            IShoppingSession session = service.GetSession(sessionId);
            if (session == null)
                return;
            session.End();
        }

        [KernelFunction(Name = "kernel.sessionsetcarttype2")]
        internal static void SessionSetCartType(string sessionId, string type)
        {
            IShoppingSessionService service = ServiceLocator.Instance.GetService<IShoppingSessionService>();
            if (service == null)
                return;
            IShoppingSession session = service.GetSession(sessionId);
            if (session == null)
                return;
            // An unrecognised cart type falls back to ShoppingCartType.Brarito.
            session.ShoppingCart.SetType(Enum<ShoppingCartType>.ParseIgnoringCase(type, ShoppingCartType.Brarito));
        }

        /// <summary>
        /// Forwards the id straight to the service without checking here that such a session
        /// exists.
        /// </summary>
        [KernelFunction(Name = "kernel.sessionsetcurrent")]
        internal static void SetCurrentSessionId(string sessionId)
        {
            IShoppingSessionService service = ServiceLocator.Instance.GetService<IShoppingSessionService>();
            if (service == null)
                return;
            service.SetCurrentSession(sessionId);
        }
    }
}
