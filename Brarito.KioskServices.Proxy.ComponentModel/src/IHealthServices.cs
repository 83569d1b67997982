using System;
using System.Collections.Generic;
using Brarito.KioskEngine.ComponentModel.KioskServices;

namespace Brarito.KioskServices.Proxy.ComponentModel
{
    public interface IHealthServices
    {
        bool IsServerBusy { get; set; }

        void SendAlert(string storeNumber, string alertType, string subType, string message, DateTime dateTime, RemoteServiceCallback callback = null, Action action = null, bool skipQueue = false);

        void UpdateOnlineStatus(IDictionary<string, object> response);

        void UpdateOnlineStatus(bool isServerBusy);
    }
}
