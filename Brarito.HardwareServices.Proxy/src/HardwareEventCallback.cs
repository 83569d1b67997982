/*
 * A queued callback entry that, when invoked, passes a hardware event's job id, timestamp and
 * message to the registered handler. Without a handler it does nothing. An exception from the
 * handler is handed to the kernel service's RaiseDebuggerOrError and is logged when that call
 * returns false.
 */
using System;
using Brarito.Core;
using Brarito.HardwareServices.Proxy.ComponentModel;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.HardwareServices.Proxy
{
	public class HardwareEventCallback : ICallbackEntry
	{
		public HardwareEventHandler EventHandler { get; set; }
		public string JobId { get; set; }
		public string Message { get; set; }
		/// <summary>
		/// A null job id leaves just the prefix and trailing dash.
		/// </summary>
		public string Name => "HardwareEventCallback - " + (JobId ?? string.Empty);
		public string TimeStamp { get; set; }

		public void Invoke()
		{
			if (EventHandler == null) return;

			try
			{
				LogHelper.Instance.Log("Invoke HardwareEventCallback.EventHandler with: {0}, {1}, {2}", JobId,
					TimeStamp,
					Message);

				EventHandler(JobId, TimeStamp, Message);
			}
			catch (Exception ex)
			{
				var service = ServiceLocator.Instance.GetService<IKernelService>();
				var operation = $"HardwareEventCallback for job ID {JobId}";

				// signal to debugger, if attached.
				if (!service.RaiseDebuggerOrError(ex, operation)) LogHelper.Instance.Log("An unhandled exception was raised in HardwareEventCallback handler.", ex);
			}
		}
	}
}
