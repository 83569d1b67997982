/*
 * Carries a hardware status change notification as an ICallbackEntry. When Invoke runs, it passes
 * the stored JobId and Status to EventHandler, and it logs any exception the handler throws
 * instead of letting it propagate.
 */
using Brarito.KioskEngine.ComponentModel;
using System;
using Brarito.HardwareServices.Proxy.ComponentModel;
using Brarito.Core;

namespace Brarito.HardwareServices.Proxy
{
    public class HardwareStatusChangeCallback : ICallbackEntry
    {
        public HardwareStatusChangeHandler EventHandler
        {
            get;
            set;
        }
        public string JobId
        {
            get;
            set;
        }
        public string Status
        {
            get;
            set;
        }
        public string Name
        {
            get
            {
                // A null JobId yields the bare prefix, so entries without a job ID share one name.
                return "HardwareStatusChangeCallback - " + (JobId ?? string.Empty);
            }
        }
        public void Invoke()
        {
            // An entry without a handler does nothing and logs nothing.
            if (EventHandler == null)
            {
                return;
            }
            try
            {
                LogHelper.Instance.Log("Invoke HardwareStatusChangeCallback.EventHandler with: {0}, {1}", new object[] { JobId, Status });
                EventHandler(JobId, Status);
            }
            catch(Exception e)
            {
                LogHelper.Instance.LogEntireException("An unhandled exception was raised in HardwareStatusChangeCallback handler for Job: " + JobId + ".", e);
            }
        }
    }

}
