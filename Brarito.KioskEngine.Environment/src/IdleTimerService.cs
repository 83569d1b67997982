/*
 * Keeps named idle timers. Each one is a one-shot System.Threading.Timer that hands its action to
 * the callback service as an ActionCallback instead of running it on the timer's pool thread. The
 * service maps names to timers under a lock and stores a null name as the empty string. Creating a
 * timer under a name already in use stops the old timer and replaces it. Each timer guards its
 * running and suspended flags with a lock on itself, and firing clears the running flag, so a
 * timer fires at most once per Start. The file also passes health statistics to the kernel as a
 * script chunk.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.KioskEngine.Environment
{
    /// <summary>
    /// The views' named idle timers: each one, once started, runs its action on the script thread when its
    /// timeout (in milliseconds) passes with no reset; suspending keeps it from firing until it is resumed.
    /// </summary>
    public class IdleTimerService : IIdleTimerService
    {
        private readonly Dictionary<string, IdleTimer> m_timers = new Dictionary<string, IdleTimer>();
        private readonly ICallbackService m_callbacks;

        public IdleTimerService(ICallbackService callbacks)
        {
            m_callbacks = callbacks;
        }

        public IIdleTimer CreateIdleTimer(string name)
        {
            lock (m_timers)
            {
                // A null name and the empty string share one slot. The replaced timer is stopped
                // so it cannot fire after it has dropped out of the map.
                if (m_timers.TryGetValue(name ?? "", out var old))
                    old.Stop();
                return m_timers[name ?? ""] = new IdleTimer(name, m_callbacks);
            }
        }

        public IIdleTimer GetIdleTimer(string name)
        {
            lock (m_timers)
            {
                // An unknown name gives null, not an exception.
                return m_timers.TryGetValue(name ?? "", out var timer) ? timer : null;
            }
        }

        public void RemoveIdleTimer(string name)
        {
            lock (m_timers)
            {
                if (m_timers.TryGetValue(name ?? "", out var timer))
                {
                    timer.Stop();
                    m_timers.Remove(name ?? "");
                }
            }
        }

        /// <summary>
        /// Running means Start was called and the timer has not yet fired or been stopped.
        /// Suspended is kept apart from running, so Resume re-arms only a timer that is still
        /// running.
        /// </summary>
        private class IdleTimer : IIdleTimer
        {
            private readonly string m_name;
            private readonly ICallbackService m_callbacks;
            private readonly Timer m_timer;
            private Action m_action;
            private bool m_running;
            private bool m_suspended;

            public IdleTimer(string name, ICallbackService callbacks)
            {
                m_name = name;
                m_callbacks = callbacks;
                // No due time is given, so the timer stays idle until Arm sets one.
                m_timer = new Timer(state => Expire());
            }

            public int? Timeout { get; set; }

            /// <summary>
            /// This only stores the timeout and the action; nothing is armed until Start.
            /// </summary>
            public void Initialize(int timeout, Action action)
            {
                Timeout = timeout;
                m_action = action;
            }

            public void Start()
            {
                lock (this)
                {
                    m_running = true;
                    Arm();
                }
            }

            public void Stop()
            {
                lock (this)
                {
                    m_running = false;
                    // This disarms the timer. An Expire already under way on a pool thread still
                    // checks m_running under the lock and returns.
                    m_timer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
                }
            }

            public void Reset()
            {
                lock (this)
                {
                    // Resetting a stopped or already fired timer does nothing. Otherwise the full
                    // timeout starts again: a 30000 ms timer reset after 20 s fires 30 s later,
                    // not 10 s.
                    if (m_running)
                        Arm();
                }
            }

            public void Suspend()
            {
                lock (this)
                {
                    m_suspended = true;
                    // m_running is left as it is, so after Resume the timer waits its whole
                    // timeout again rather than the time that was left.
                    m_timer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
                }
            }

            public void Resume()
            {
                lock (this)
                {
                    m_suspended = false;
                    if (m_running)
                        Arm();
                }
            }

            private void Arm()
            {
                // A null, zero or negative timeout leaves the timer unarmed, because null > 0 is
                // false, so Start on such a timer never fires. The period Infinite makes each
                // arming fire once.
                if (!m_suspended && Timeout > 0)
                    m_timer.Change(Timeout.Value, System.Threading.Timeout.Infinite);
            }

            private void Expire()
            {
                Action action;
                lock (this)
                {
                    if (!m_running || m_suspended)
                        return;
                    // The flag is cleared before the callback is queued, so a Reset after firing
                    // does not re-arm the timer until Start runs again.
                    m_running = false;
                    action = m_action;
                }
                // The action is queued outside the lock so the timer's lock is not held while the
                // callback service takes it. A timer with no action simply stops.
                if (action != null)
                    m_callbacks.EnqueueCallback(new ActionCallback("idle timer " + m_name, action));
            }
        }
    }

    /// <summary>
    /// The data stores' health statistics, handed to the scripts' health services.
    /// </summary>
    public class KernelHelperService : IKernelHelperService
    {
        public void EnqueueStatistic(string name, string value)
        {
            // This builds a call to kernel.healthsvcs_enqueuestatistic with the name and value in
            // single quotes. Nothing is sent when no kernel service is registered.
            Brarito.Core.ServiceLocator.Instance.GetService<IKernelService>()?.ExecuteChunk($"kernel.healthsvcs_enqueuestatistic('{name}','{value}')");
        }
    }
}
