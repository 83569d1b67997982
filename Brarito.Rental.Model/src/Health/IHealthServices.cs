using System;
using System.Collections.Generic;
using Brarito.KioskEngine.ComponentModel.KioskServices;

namespace Brarito.Rental.Model.Health
{
    /// <summary>
    /// The kiosk's health reporting: pings, alerts, audit events and the properties queued for the next health
    /// report.
    /// </summary>
    public interface IHealthServices
    {
        void Ping(string storeNumber);

        void EnqueueProperty(string name, string value);

        void EnqueueStatistic(string name, string value);

        /// <summary>
        /// The callback gets the service's answer; with skipQueue the alert is sent at once rather than
        /// queued.
        /// </summary>
        void SendAlert(string storeNumber, string alertType, string subType, string message, DateTime dateTime, RemoteServiceCallback callback = null, Action action = null, bool skipQueue = false);

        void SendAuditEvent(string storeNumber, string eventType, DateTime logDate, string userName, string message, string source, RemoteServiceCallback callback = null);

        void SendKioskEvents(long kioskId, List<KioskEvent> events);
    }
}
