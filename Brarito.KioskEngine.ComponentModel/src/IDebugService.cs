namespace Brarito.KioskEngine.ComponentModel
{
    /// <summary>
    /// The script debugger window; the debugger instance is the kernel's Lua debugger.
    /// </summary>
    public interface IDebugService
    {
        bool IsEnabled { get; }
        bool IsApplicationRunning { get; set; }
        void SetDebuggerInstance(object debugger);
        void ActivateDebugger(string chunkName);
        void ActivateDebugger(string chunkName, int line, string message);
    }
}
