/*
 * Defines an abstract base for broadcasters that send health pings, alerts, audit events, kiosk
 * events and function checks, leaving each send to subclasses. It holds a shared count of
 * in-flight work that subclasses can raise and lower, and CanSwitch reports whether that count is
 * zero. Subclasses reach the owning proxy through Caller and read the client service base URL from
 * configuration.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskServices.Proxy.ComponentModel;
using Brarito.Rental.Model;

namespace Brarito.KioskServices.Proxy
{
    internal abstract class BaseHealthServicesBroadcast : IHealthServicesBroadcast
    {
        public abstract void Ping(Guid messageId, int kioskId, Dictionary<string, string> versions, Dictionary<string, string> statistics, Dictionary<string, string> properties);

        public abstract void SendAlert(Guid messageId, int kioskId, string alertType, string subType, string message, DateTime dateTime, RemoteServiceCallback callback, Action action, bool skipQueue);

        public abstract void SendAuditEvent(Guid messageId, int kioskId, string eventType, DateTime logDate,string userName, string message, string source, RemoteServiceCallback callback);

        public abstract void SendKioskEvents(Guid messageId, long kioskId, DateTime createdOn, IList<KioskEvent> events);

        public abstract void SendKioskFunctionCheck(Guid messageId, int kioskId, string userName, DateTime reportTime,
            string verticalSlot, string initTest, string vendDoor, string trackTest, string snapDecode, string touchScreenDriver,
            string cameraDriver, RemoteServiceCallback callback, Action dotNetCallBack);
        
        /// <summary>
        /// True only when increments and decrements have balanced, so one unmatched increment keeps
        /// it false.
        /// </summary>
        public bool CanSwitch()
        {
            return m_working == 0;
        }

        protected BaseHealthServicesBroadcast(HealthServicesProxy caller)
        {
            Caller = caller;
        }

        protected HealthServicesProxy Caller
        {
            get;
            private set;
        }

        /// <summary>
        /// Interlocked keeps the count correct when several threads finish work at once; each
        /// decrement should pair with one increment.
        /// </summary>
        protected void WorkingDecrement()
        {
            Interlocked.Decrement(ref m_working);
        }

        protected void WorkingIncrement()
        {
            Interlocked.Increment(ref m_working);
        }

        /// <summary>
        /// Yields null if the locator returns no IConfiguration, rather than throwing.
        /// </summary>
        protected string KioskClientServiceBaseUrl => ServiceLocator.Instance.GetService<IConfiguration>()?.KioskClientServiceBaseUrl;

        /// <summary>
        /// Number of operations currently in progress on this instance.
        /// </summary>
        private int m_working;
    }
}
