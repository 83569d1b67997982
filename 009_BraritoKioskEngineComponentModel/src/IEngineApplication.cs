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
    }
}
