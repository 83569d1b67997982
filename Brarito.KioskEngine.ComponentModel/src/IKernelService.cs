/*
 * Declares the debugger event signatures and the Lua host. The host is initialized, given
 * functions and a startup script, and then runs the application, a test plan, scripts, chunks or
 * named functions, each run returning its results as a read-only list of objects.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Brarito.KioskEngine.ComponentModel
{
    public delegate void WaitingForDebuggerAction();

    /// <summary>
    /// Gives the file, line and action where the debugger stops.
    /// </summary>
    public delegate void DebuggerStopping(string fileName, int line, string action);

    /// <summary>
    /// The Lua host. Tables are handed out as object so that callers need no Lua reference;
    /// they are Lua tables of the running virtual machine.
    /// </summary>
    public interface IKernelService
    {
        event WaitingForDebuggerAction WaitingForDebuggerAction;
        event DebuggerStopping DebuggerStopping;

        bool IsApplicationRunning { get; }
        bool IsTestPlanExecuting { get; }

        ErrorList Initialize();
        void Reset();
        void Shutdown();
        /// <summary>
        /// Takes the same list type that IKernelFunctionRegistryService.GetKernelFunctions returns.
        /// </summary>
        void RegisterFunctions(ReadOnlyCollection<KernelFunctionInfo> functionInfos);
        bool LoadStartupScript(string resourceName);
        void ExecuteApplication();
        void ExecuteTestPlan(string resourceName);
        ReadOnlyCollection<object> ExecuteScript(string resourceName);
        ReadOnlyCollection<object> ExecuteChunk(string chunk);
        /// <summary>
        /// The params array lets callers pass any number of arguments to the named function.
        /// </summary>
        ReadOnlyCollection<object> ExecuteFunction(string functionName, params object[] parms);
        bool RaiseDebuggerOrError(Exception e, string resourceName);
        string FormatLuaValue(object value);
        object NewTable();
        /// <summary>
        /// Builds a table from the sequence, handed out as object like the tables from NewTable.
        /// </summary>
        object ToLuaTable<T>(IEnumerable<T> enumerator);
        void LogLuaFunctions();
        void SetDebuggingState(bool enabled);
        void SetDebuggingFullTrace(bool enabled);
    }
}
