using System.Threading;

namespace Brarito.KioskEngine.ComponentModel
{
    /// <summary>
    /// Named timers; times are in milliseconds, a null period fires once.
    /// </summary>
    public interface ITimerService
    {
        ITimer CreateTimer(string name, int? dueTime, int? period, TimerCallback callback);
        ITimer GetTimer(string name);
        void RemoveTimer(string name);
        void StartAll();
        void StopAll();
        void Wait(int milliseconds);
        void Reset();
    }
}
