using System.Collections.Generic;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.IDE;
using Brarito.Lua;

namespace Brarito.KioskEngine.Kernel
{
    /// <summary>
    /// Provides a set of utility functions that are exposed to the Lua runtime.
    /// </summary>
    internal static class LogFunctions
    {
        /// <summary>
        /// Logs the specific message to the host log file.
        /// </summary>
        /// <param name="message">The message to log.</param>
        [KernelFunction(Name = "kernel.log")]
        internal static void Log(string message)
        {
            // Every script message carries this prefix so that script output can be told apart
            // from host messages in the log.
            LogHelper.Instance.Log(string.Format("Lua Runtime| {0}", message));
        }

        /// <summary>
        /// This writes to a named log instead of the host log, with the same prefix.
        /// </summary>
        [KernelFunction(Name = "kernel.logto")]
        internal static void LogTo(string logName, string message)
        {
            LogHelper.Instance.LogTo(logName, string.Format("Lua Runtime| {0}", message));
        }

        /// <summary>
        /// Logs a formated message to the host log file where the message can reference
        /// positional parameters defined in the parms table.
        /// </summary>
        /// <param name="message">The message to log.</param>
        /// <param name="parms">A list of objects that are the values to be interpolated into the message.</param>
        [KernelFunction(Name = "kernel.logf")]
        internal static void Log( string message, object parms )
        {
            LuaTable t = parms as LuaTable;
            if (t != null)
            {
                List<object> result = new List<object>();
                ExpandTableList( t, result );
                LogHelper.Instance.Log( string.Format("Lua Runtime| {0}", message), result.ToArray());
                // The table is disposed after use, so the script must not rely on that table
                // afterwards.
                t.Dispose();
            }
            else
            {
                // A non-table argument is ignored and the message is logged without formatting.
                Log( message );
            }
        }

        private static void ExpandTableList(LuaTable t, ICollection<object> all)
        {
            foreach(object o in t.Values)
            {
                // Nested tables are flattened first, and then their own ToString is appended as
                // well, which shifts the positional indexes.
                if(o is LuaTable)
                {
                    ExpandTableList(o as LuaTable, all);
                }
                all.Add(o.ToString());
            }
        }

        private static void LogToOutputWindow(string message)
        {
            IIdeService ideService = ServiceLocator.Instance.GetService<IIdeService>();
            if (ideService == null) 
                return;
            IdeMainForm.LogToOutputWindow(message);
        }
    }
}
