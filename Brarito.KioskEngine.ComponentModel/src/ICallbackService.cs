namespace Brarito.KioskEngine.ComponentModel
{
    /// <summary>
    /// Runs queued callbacks on the thread that owns the Lua runtime.
    /// </summary>
    public interface ICallbackService
    {
        void EnqueueCallback(ICallbackEntry entry);
        void Suspend();
        void Resume();
        void Flush();
        void LogCallbackTracking();
    }
}
