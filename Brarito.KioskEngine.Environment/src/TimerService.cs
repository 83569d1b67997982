/*
 * Keeps named timers in a dictionary under one lock, each an EngineTimer around a
 * System.Threading.Timer. When a timer fires on a thread-pool thread, it does not call the
 * script's callback. It queues an ActionCallback on the shared CallbackService, and the callback
 * runs later wherever RunPending is called, such as inside Wait. Because of that queue, stopping
 * or disposing a timer has to guard both the firing and the queued call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.KioskEngine.Environment
{
    /// <summary>
    /// Named timers whose callbacks run on the script thread, through the callback queue.
    /// </summary>
    public class TimerService : ITimerService
    {
        private readonly Dictionary<string, EngineTimer> m_timers = new Dictionary<string, EngineTimer>();
        private readonly CallbackService m_callbacks;

        public TimerService(CallbackService callbacks)
        {
            m_callbacks = callbacks;
        }

        /// <summary>
        /// Creates and starts a timer; one of the same name is replaced.
        /// </summary>
        public ITimer CreateTimer(string name, int? dueTime, int? period, TimerCallback callback)
        {
            // The new timer is built outside the lock. A replaced timer is disposed, so any call
            // it already queued is skipped by its m_disposed check.
            var timer = new EngineTimer(name, dueTime, period, callback, m_callbacks);
            lock (m_timers)
            {
                if (m_timers.TryGetValue(name, out var old))
                    old.Dispose();
                m_timers[name] = timer;
            }
            timer.Start();
            return timer;
        }

        public ITimer GetTimer(string name)
        {
            lock (m_timers)
            {
                return m_timers.TryGetValue(name, out var timer) ? timer : null;
            }
        }

        public void RemoveTimer(string name)
        {
            lock (m_timers)
            {
                if (m_timers.TryGetValue(name, out var timer))
                {
                    timer.Dispose();
                    m_timers.Remove(name);
                }
            }
        }

        public void StartAll()
        {
            ForEach(t => t.Start());
        }

        public void StopAll()
        {
            ForEach(t => t.Stop());
        }

        /// <summary>
        /// Waits on the script thread, running the callbacks (timers firing among them) that come due meanwhile.
        /// </summary>
        public void Wait(int milliseconds)
        {
            // RunPending runs at least once even for zero milliseconds. The loop ends once
            // WaitForCallback, given the time left, returns false.
            DateTime end = DateTime.UtcNow.AddMilliseconds(milliseconds);
            do
            {
                m_callbacks.RunPending();
            }
            while (m_callbacks.WaitForCallback(end - DateTime.UtcNow));
        }

        public void Reset()
        {
            lock (m_timers)
            {
                foreach (var timer in m_timers.Values)
                    timer.Dispose();
                m_timers.Clear();
            }
        }

        /// <summary>
        /// True while a timer is started and still has to fire.
        /// </summary>
        public bool HasRunningTimers
        {
            get
            {
                lock (m_timers)
                {
                    // A one-shot timer counts as not running as soon as it has queued its call,
                    // even if that call has not run yet.
                    return m_timers.Values.Any(t => t.IsRunning);
                }
            }
        }

        private void ForEach(Action<EngineTimer> action)
        {
            lock (m_timers)
            {
                foreach (var timer in m_timers.Values)
                    action(timer);
            }
        }

        private sealed class EngineTimer : ITimer, IDisposable
        {
            private readonly string m_name;
            private readonly TimerCallback m_callback;
            private readonly CallbackService m_callbacks;
            private readonly Timer m_timer;
            private int? m_dueTime;
            private int? m_period;
            private bool m_disposed;

            public EngineTimer(string name, int? dueTime, int? period, TimerCallback callback, CallbackService callbacks)
            {
                m_name = name;
                m_dueTime = dueTime;
                m_period = period;
                m_callback = callback;
                m_callbacks = callbacks;
                // Created with no due time, the timer stays idle until Start calls Change.
                m_timer = new Timer(Fire);
            }

            public bool IsRunning { get; private set; }

            public bool Enabled => IsRunning;

            public int? Period
            {
                get { return m_period; }
                // Changing Period on a running timer restarts the countdown from now. A stopped
                // timer only keeps the new value.
                set { m_period = value; Restart(); }
            }

            public int? DueTime
            {
                get { return m_dueTime; }
                set { m_dueTime = value; Restart(); }
            }

            /// <summary>
            /// The first call comes after DueTime, or after Period when there is no DueTime; then every
            /// Period, or never again when there is none.
            /// </summary>
            public void Start()
            {
                lock (this)
                {
                    IsRunning = true;
                    // With DueTime null and Period 1000, the timer fires at 1000 and then every
                    // 1000. With DueTime 500 and Period null, it fires once at 500. With both
                    // null, the due time is 0 and the period Infinite, so it fires once at once.
                    m_timer.Change(m_dueTime ?? m_period ?? 0, m_period ?? Timeout.Infinite);
                }
            }

            public void Stop()
            {
                lock (this)
                {
                    IsRunning = false;
                    m_timer.Change(Timeout.Infinite, Timeout.Infinite);
                }
            }

            /// <summary>
            /// Stops the timer for good: a call it queued before and that has not run yet does not run.
            /// </summary>
            public void Dispose()
            {
                // The flag is set first, so a call already queued sees it and does nothing. Stop
                // then takes the lock that Fire also takes, so no new call is queued afterwards.
                m_disposed = true;
                Stop();
                m_timer.Dispose();
            }

            private void Restart()
            {
                if (IsRunning)
                    Start();
            }

            private void Fire(object state)
            {
                lock (this)
                {
                    // A pool callback can still arrive after Stop. This check, made under the same
                    // lock as Stop, drops it.
                    if (!IsRunning)
                        return;
                    m_callbacks.EnqueueCallback(new ActionCallback("Timer " + m_name, () =>
                    {
                        // The flag is read when the queued call runs, not when it was queued, so a
                        // Dispose in between still cancels it.
                        if (!m_disposed)
                            m_callback(state);
                    }));
                    // With no period, the timer is marked stopped, so Restart after a later
                    // DueTime change does not start it again.
                    if (m_period == null)
                        IsRunning = false;
                }
            }
        }
    }
}
