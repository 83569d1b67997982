/*
 * Lets Lua scripts queue a Lua function with arguments for later execution by the callback
 * service, and suspend, resume or flush that queue. Both enqueue functions go through
 * EnqueueSimpleCallback, which flattens a Lua table of arguments into an array and wraps it with
 * the function in a SimpleCallback. The service later calls Invoke, which runs the function and
 * logs or reports any failure instead of rethrowing it. Dispose releases the disposable arguments
 * and then the function.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.Lua;
using System;
using Brarito.Core;
using System.Collections.Generic;

namespace Brarito.KioskEngine.Kernel
{
    internal sealed class SimpleCallback : ICallbackEntry, IDisposable
    {
        /// <summary>
        /// Disposes each IDisposable parameter before the function, and does nothing for a null
        /// Parameters array or a null Function.
        /// </summary>
        public void Dispose()
        {
            if (Parameters != null)
            {
                foreach (var parm in Parameters)
                {
                    if (parm is IDisposable disposableParm)
                    {
                        disposableParm.Dispose();
                    }
                }
            }

            Function?.Dispose();
        }

        public LuaFunction Function { get; set; }

        public object[] Parameters { get; set; }

        public void Invoke()
        {
            // A callback built without a function does nothing when invoked.
            if (Function == null)
            {
                return;
            }

            try
            {
                Function.Call(Parameters);
            }
            catch (LuaException lex)
            {
                // If the debugger is enabled, hand the exception to it.
                if (EnableDebugger)
                {
                    // EnableDebugger is true only for callbacks from kernel.callbackenqueue, so
                    // only those send Lua errors to the debugger; kernel.callbackenqueuenobreak
                    // callbacks just log them.
                    lex.RaiseDebuggerOrError("SimpleCallback");
                }
                else
                {
                    // We are not enabled so let's log this error and move on.
                    LogHelper.Instance.Log("An unhandled Lua exception was raised, debugger is not enabled.", lex);
                }
            }
            catch (Exception ex)
            {
                // Other exceptions are logged and swallowed, so no exception escapes Invoke.
                LogHelper.Instance.Log("An unhandled exception was raised in SimpleCallback handler.", ex);
            }
        }

        public string Name { get; set; } = "SimpleCallback";

        public bool EnableDebugger { get; set; }
    }

    internal static class CallbackFunctions
    {
        [KernelFunction(Name = "kernel.callbackenqueue")]
        internal static void EnqueueCallback(LuaFunction func, object parms, string name = "SimpleCallback")
        {
            // A null name from Lua becomes an empty string, not the default "SimpleCallback".
            EnqueueSimpleCallback(func, parms, true, name ?? "");
        }

        [KernelFunction(Name = "kernel.callbackenqueuenobreak")]
        internal static void EnqueueCallbackNoBreak(LuaFunction func, object parms)
        {
            EnqueueSimpleCallback(func, parms, false, "callbackenqueuenobreak");
        }

        [KernelFunction(Name = "kernel.callbacksuspend")]
        internal static void SuspendCallbackQueue()
        {
            ICallbackService callbackService = ServiceLocator.Instance.GetService<ICallbackService>();
            // Suspend, resume and flush each do nothing when the service locator returns no
            // callback service.
            if (callbackService == null)
            {
                return;
            }
            callbackService.Suspend();
        }

        [KernelFunction(Name = "kernel.callbackresume")]
        internal static void ResumeCallbackQueue()
        {
            ICallbackService callbackService = ServiceLocator.Instance.GetService<ICallbackService>();
            if (callbackService == null)
            {
                return;
            }
            callbackService.Resume();
        }

        [KernelFunction(Name = "kernel.callbackflush")]
        internal static void Flush()
        {
            ICallbackService callbackService = ServiceLocator.Instance.GetService<ICallbackService>();
            if (callbackService == null)
            {
                return;
            }
            callbackService.Flush();
        }

        private static void EnqueueSimpleCallback(LuaFunction func, object parms, bool enableDebugger, string name)
        {
            // A null function is dropped without enqueuing anything.
            if (func == null)
            {
                return;
            }

            var paramList = new List<object>();
            // Arguments follow the order table.Keys enumerates and the keys are discarded; a parms
            // value that is not a LuaTable is ignored, giving an empty argument array.
            if (parms is LuaTable table)
            {
                foreach (object key in table.Keys)
                {
                    paramList.Add(table[key]);
                }

                // Only the table is disposed here; values copied from it that are IDisposable are
                // disposed later by SimpleCallback.Dispose.
                table.Dispose();
            }

            ICallbackService callbackService = ServiceLocator.Instance.GetService<ICallbackService>();
            callbackService.EnqueueCallback(new SimpleCallback
            {
                Function = func,
                EnableDebugger = enableDebugger,
                Parameters = paramList.ToArray(),
                Name = name
            });
        }
    }
}
