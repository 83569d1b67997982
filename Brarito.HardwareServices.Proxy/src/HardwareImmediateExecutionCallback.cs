/*
 * A queued callback entry that, when invoked, passes the command, its success flag and its stack
 * and error strings to the registered handler. The kernel service converts the stack and errors to
 * Lua tables first, so the handler is called only when a kernel service is registered. An
 * exception is handed to RaiseDebuggerOrError and is logged when that call returns false.
 */
using System;
using System.Collections.Generic;
using Brarito.Core;
using Brarito.HardwareServices.Proxy.ComponentModel;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.HardwareServices.Proxy
{
	public class HardwareImmediateExecutionCallback : ICallbackEntry
	{
		public HardwareImmediateExecutionHandler EventHandler { get; set; }
		public string Command { get; set; }
		public bool Success { get; set; }
		public Stack<string> Stack { get; set; }
		public List<string> Errors { get; set; }

		public string Name => "HardwareImmediateExecutionCallback";

		public void Invoke()
		{
			try
			{
				LogHelper.Instance.Log("Invoke HardwareImmediateExecutionEventCallBack.EventHandler with: {0}, {1}",
					Command,
					Success);

				var service = ServiceLocator.Instance.GetService<IKernelService>();
				// With no kernel service the handler is skipped silently; only the log line above
				// records the call.
				if (service != null)
					EventHandler(Command, Success, service.ToLuaTable(Stack),
						service?.ToLuaTable(Errors));
			}
			catch (Exception ex)
			{
				var service = ServiceLocator.Instance.GetService<IKernelService>();
				var operation = $"HardwareImmediateExecutionCallback for command: {Command}";

				// signal to debugger, if attached.
			if (!service.RaiseDebuggerOrError(ex,operation)) LogHelper.Instance.Log("An unhandled exception was raised in  HardwareImmediateExecutionCallback handler.", ex);
			}
		}
	}
}
