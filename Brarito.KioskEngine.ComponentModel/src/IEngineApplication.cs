namespace Brarito.KioskEngine.ComponentModel
{
    public interface IEngineApplication
    {
        string DataPath { get; }
        string RunningPath { get; }
        bool AppStarting { get; }
        bool CanRestart();
        bool CanShutDown();
        void ShutDown();
        void FlagForSafeShutdown();
        /// <summary>
        /// Runs the update on the host's (script) thread.
        /// </summary>
        void ThreadSafeHostUpdate(System.Windows.Forms.MethodInvoker update);
    }
}
