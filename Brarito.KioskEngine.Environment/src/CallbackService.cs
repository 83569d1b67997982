using System;
using System.Collections.Generic;
using System.Threading;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.KioskEngine.Environment
{
    /// <summary>
    /// Callbacks queued from any thread; the thread that owns the Lua runtime runs them with RunPending.
    /// </summary>
    public class CallbackService : ICallbackService
    {
        private readonly Queue<ICallbackEntry> m_entries = new Queue<ICallbackEntry>();
        private readonly AutoResetEvent m_enqueued = new AutoResetEvent(false);
        private volatile bool m_suspended;

        public void EnqueueCallback(ICallbackEntry entry)
        {
            lock (m_entries)
            {
                m_entries.Enqueue(entry);
            }
            m_enqueued.Set();
        }

        public void Suspend()
        {
            m_suspended = true;
        }

        public void Resume()
        {
            m_suspended = false;
            m_enqueued.Set();
        }

        /// <summary>
        /// Drops the callbacks that have not run yet.
        /// </summary>
        public void Flush()
        {
            ICallbackEntry entry;
            while ((entry = Dequeue(true)) != null)
            {
                (entry as IDisposable)?.Dispose();
            }
        }

        /// <summary>
        /// True while callbacks wait and the queue is not suspended.
        /// </summary>
        public bool HasPending
        {
            get
            {
                lock (m_entries)
                {
                    return !m_suspended && m_entries.Count > 0;
                }
            }
        }

        /// <summary>
        /// Runs the queued callbacks, the ones they queue included, on the calling thread. An exception
        /// from a callback goes to the caller.
        /// </summary>
        public void RunPending()
        {
            while (RunNext())
            {
            }
        }

        /// <summary>
        /// Runs the next queued callback on the calling thread; false when none was run.
        /// </summary>
        public bool RunNext()
        {
            ICallbackEntry entry = Dequeue(false);
            if (entry == null)
                return false;
            try
            {
                entry.Invoke();
            }
            finally
            {
                (entry as IDisposable)?.Dispose();
            }
            return true;
        }

        /// <summary>
        /// Waits until a callback is queued or the time is over; false when the time is over.
        /// </summary>
        public bool WaitForCallback(TimeSpan timeout)
        {
            return timeout > TimeSpan.Zero && m_enqueued.WaitOne(timeout);
        }

        /// <summary>
        /// Logs the callbacks waiting to run, by name (the view health check's record of a stuck
        /// script thread).
        /// </summary>
        public void LogCallbackTracking()
        {
            lock (m_entries)
            {
                Brarito.Core.LogHelper.Instance.Log("Callbacks waiting: {0}{1} [{2}]", m_entries.Count, m_suspended ? " (suspended)" : "", string.Join(", ", System.Linq.Enumerable.Select(m_entries, e => e.Name)));
            }
        }

        private ICallbackEntry Dequeue(bool evenIfSuspended)
        {
            lock (m_entries)
            {
                return (evenIfSuspended || !m_suspended) && m_entries.Count > 0 ? m_entries.Dequeue() : null;
            }
        }
    }
}
