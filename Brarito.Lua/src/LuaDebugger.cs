using System;

namespace Brarito.Lua
{
    /// <summary>
    /// The debugger attached to a <see cref="LuaVirtualMachine"/>. With <see cref="Enabled"/> and
    /// <see cref="FullTrace"/> both set, a line hook reports every line run through <see cref="FullTraceData"/>.
    /// Stepping and breakpoints belonged to the IDE, which is not part of this library: nothing stops the
    /// script, so <see cref="Stopping"/> and <see cref="WaitingForAction"/> are not raised and
    /// <see cref="Run"/> has nothing to resume.
    /// </summary>
    public sealed class LuaDebugger
    {
        private readonly LuaVirtualMachine m_vm;
        private bool m_enabled;
        private bool m_fullTrace;

        public LuaDebugger(LuaVirtualMachine vm)
        {
            m_vm = vm;
            m_vm.Lua.DebugHook += (o, e) => FullTraceData?.Invoke(this, new LuaFullTraceEventArgs(new LuaDebugInfo(e.LuaDebug.ShortSource, e.LuaDebug.CurrentLine)));
        }

        public event EventHandler<LuaFullTraceEventArgs> FullTraceData;
        public event EventHandler<LuaDebuggerStoppingEventArgs> Stopping;
        public event EventHandler WaitingForAction;

        public bool Enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; UpdateHook(); }
        }

        public bool FullTrace
        {
            get { return m_fullTrace; }
            set { m_fullTrace = value; UpdateHook(); }
        }

        /// <summary>
        /// Lets a stopped script run on.
        /// </summary>
        public void Run()
        {
        }

        private void UpdateHook()
        {
            if (m_enabled && m_fullTrace)
                m_vm.Lua.SetDebugHook(KeraLua.LuaHookMask.Line, 0);
            else
                m_vm.Lua.RemoveDebugHook();
        }
    }
}
