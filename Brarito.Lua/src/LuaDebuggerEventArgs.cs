/*
 * Event argument types for the debugger: one carries the position a line hook reported, the other
 * a file, line and action for a stop. Both are immutable once built.
 */
using System;

namespace Brarito.Lua
{
    public class LuaFullTraceEventArgs : EventArgs
    {
        public LuaFullTraceEventArgs(LuaDebugInfo debugInfo)
        {
            DebugInfo = debugInfo;
        }

        public LuaDebugInfo DebugInfo { get; }
    }

    public class LuaDebuggerStoppingEventArgs : EventArgs
    {
        public LuaDebuggerStoppingEventArgs(string fileName, int line, string action)
        {
            FileName = fileName;
            Line = line;
            Action = action;
        }

        public string FileName { get; }
        public int Line { get; }
        public string Action { get; }
    }
}
