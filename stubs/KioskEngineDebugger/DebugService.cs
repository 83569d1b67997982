// Stand-in for the engine's script debugger window, which is not rebuilt. The debugger is off, so a script
// error that the kernel hands to IDebugService is only logged (LuaExceptionExtensions.RaiseDebuggerOrError).
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.KioskEngine.Debugger
{
    public class DebugService : IDebugService
    {
        public bool IsEnabled => false;

        public bool IsApplicationRunning { get; set; }

        public void SetDebuggerInstance(object debugger)
        {
        }

        public void ActivateDebugger(string chunkName)
        {
        }

        public void ActivateDebugger(string chunkName, int line, string message)
        {
        }
    }
}
