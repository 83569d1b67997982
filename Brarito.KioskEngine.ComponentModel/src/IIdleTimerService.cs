using System;

namespace Brarito.KioskEngine.ComponentModel
{
    /// <summary>
    /// Named idle timers of the views: each runs its action when the customer has not touched the
    /// kiosk for Timeout milliseconds.
    /// </summary>
    public interface IIdleTimerService
    {
        IIdleTimer CreateIdleTimer(string name);
        IIdleTimer GetIdleTimer(string name);
        void RemoveIdleTimer(string name);
    }

    public interface IIdleTimer
    {
        int? Timeout { get; set; }
        void Initialize(int timeout, Action action);
        void Start();
        void Stop();
        void Reset();
        void Suspend();
        void Resume();
    }
}
