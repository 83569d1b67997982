using System;
using System.Diagnostics;
using System.Linq;

using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Lua;
using Brarito.Rental.Model;

namespace Brarito.KioskEngine.Kernel
{
    /// <summary>
    /// Provides extension methods for handling the <see cref="LuaException"/> type.
    /// </summary>
    public static class LuaExceptionExtensions
    {
        /// <summary>
        /// Raises a Lua debugger or message box depending upon the type.
        /// </summary>
        /// <param name="e">The <see cref="LuaException"/> to evaluate.</param>
        /// <param name="resourceName">The name of the <see cref="ILuaResource"/> instance that raised it.</param>
        public static void RaiseDebuggerOrError(this LuaException e, string resourceName)
        {
            // For a wrapped .NET exception the message to parse is carried in Source rather than
            // Message, so the location is read from there.
            var exception = e as LuaScriptException;
            string msg = e.Message;
            if (exception != null && exception.IsNetException)
                msg = exception.Source;

            // The parsed error may lack a chunk name, line number or message; each use below falls
            // back to the resource name, zero or the raw text.
            var error = LuaError.FromString(msg);
            
            LogHelper.Instance.Log(
                string.Format("An unhandled error was raised from script resource '{0}' at line {1}: {2}",
                    error.ChunkName ?? resourceName, error.LineNumber ?? 0,
                    error.Message ?? error.RawMessage), LogEntryType.Error);
            // Walks the whole InnerException chain, so every nested exception's message, source
            // and stack end up in the log.
            LogException(e);

            var debugger = ServiceLocator.Instance.GetService<IDebugService>();
            // The error is always logged first, so it is recorded even when the debugger is off.
            if (debugger.IsEnabled == false)
            {
                LogHelper.Instance.Log("IDebugService.IsEnabled == false; not opening debugger window.");
                return;
            }
            LogHelper.Instance.Log("IDebugService.IsEnabled == true; opening debugger window.");

            // Without a line number the debugger is opened on the chunk only, with no position or
            // message.
            if (error.LineNumber == null)
            {
                debugger.ActivateDebugger(error.ChunkName ?? resourceName);
                return;
            }

            string errorMessage = error.Message;
            if (exception != null && exception.IsNetException)
            {
                // Appended straight after the parsed message with no separator, and the inner
                // exception text is added only when one exists.
                errorMessage += "A .NET exception occured.\n This location the script entered .net code.\n  See log file for details.\n";
                if (exception.InnerException != null)
                    errorMessage += "Exception:\n" + exception.InnerException.Message;

            }

            debugger.ActivateDebugger(error.ChunkName ?? resourceName, error.LineNumber.Value, errorMessage);

        }

        /// <summary>
        /// Logs the exception that was given. This method will cycle through nested exceptions as well.
        /// </summary>
        /// <param name="exception">The <see cref="System.Exception"/> instance to log.</param>
        private static void LogException(Exception exception)
        {
            if (exception == null)
                return;
            LogHelper.Instance.Log("Message: {0}", exception.Message);
            LogHelper.Instance.Log("Source: {0}", exception.Source);
            LogHelper.Instance.Log("Stack: {0}", exception.StackTrace);
            LogException(exception.InnerException);
        }
    }
}
