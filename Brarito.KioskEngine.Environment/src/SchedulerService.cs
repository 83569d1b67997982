/*
 * Keeps named cron jobs, each driven by a one-shot System.Threading.Timer that is armed again
 * after every wake-up. A lock on the entry map guards adding, replacing and removing jobs and the
 * started flag, so a job added after Start arms at once. When a timer wakes at or after its
 * computed time, the entry queues a callback on the CallbackService, and that callback runs the
 * named function through the kernel service. The entry then works out its next time from the cron
 * expression.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Quartz;

namespace Brarito.KioskEngine.Environment
{
    /// <summary>
    /// Jobs on cron expressions (Quartz syntax, with seconds). While the scheduler is started, a job that comes
    /// due calls its Lua function with its parameters on the script thread.
    /// </summary>
    public class SchedulerService : ISchedulerService
    {
        /// <summary>
        /// Keyed by job name, so adding a job under an existing name replaces it. This map is also
        /// the lock for every service call and for the started flag.
        /// </summary>
        private readonly Dictionary<string, SchedulerEntry> m_entries = new Dictionary<string, SchedulerEntry>();
        private readonly CallbackService m_callbacks;
        /// <summary>
        /// Only decides whether a newly added entry arms at once; Start and Shutdown arm or disarm
        /// the entries already present.
        /// </summary>
        private bool m_started;

        public SchedulerService(CallbackService callbacks)
        {
            m_callbacks = callbacks;
        }

        public void Start()
        {
            lock (m_entries)
            {
                m_started = true;
                foreach (var entry in m_entries.Values)
                    entry.Arm();
            }
        }

        public void Shutdown()
        {
            lock (m_entries)
            {
                m_started = false;
                foreach (var entry in m_entries.Values)
                    entry.Disarm();
            }
        }

        /// <summary>
        /// Disposes each timer before emptying the map. The started flag is left as it is, so jobs
        /// added afterwards still arm at once if the scheduler was started.
        /// </summary>
        public void Clear()
        {
            lock (m_entries)
            {
                foreach (var entry in m_entries.Values)
                    entry.Dispose();
                m_entries.Clear();
            }
        }

        public void AddScheduleEntry(string jobName, string label, DateTime startTime, DateTime? endTime, string cronExpression, string functionName, string programName, string misfireInstruction, object[] parameters)
        {
            // The cron expression is parsed before the lock is taken, so if parsing throws, an
            // existing job of the same name stays in place.
            var entry = new SchedulerEntry(jobName, label, startTime, endTime, new CronExpression(cronExpression), functionName, programName, misfireInstruction, parameters, m_callbacks);
            lock (m_entries)
            {
                // The lock is re-entrant, so this nested call disposes the replaced entry's timer
                // while the same lock is held.
                RemoveScheduleEntry(jobName);
                m_entries[jobName] = entry;
                if (m_started)
                    entry.Arm();
            }
        }

        public bool RemoveScheduleEntry(string jobName)
        {
            lock (m_entries)
            {
                if (!m_entries.TryGetValue(jobName, out var entry))
                    return false;
                entry.Dispose();
                return m_entries.Remove(jobName);
            }
        }

        public IEnumerable<ISchedulerEntry> GetScheduleEntries()
        {
            lock (m_entries)
            {
                // Returns a copy, so callers can enumerate it while jobs are added or removed.
                return m_entries.Values.ToList();
            }
        }

        public ISchedulerEntry GetScheduleEntry(string jobName)
        {
            lock (m_entries)
            {
                return m_entries.TryGetValue(jobName, out var entry) ? entry : null;
            }
        }

        /// <summary>
        /// True while the scheduler is started and a job will still come due.
        /// </summary>
        public bool HasPendingJobs
        {
            get
            {
                lock (m_entries)
                {
                    return m_started && m_entries.Values.Any(e => e.NextFireTime != null);
                }
            }
        }

        private sealed class SchedulerEntry : ISchedulerEntry, IDisposable
        {
            private readonly DateTimeOffset m_startTime;
            private readonly DateTimeOffset? m_endTime;
            private readonly CronExpression m_cron;
            private readonly object[] m_parameters;
            private readonly CallbackService m_callbacks;
            /// <summary>
            /// One-shot timer: it is created with no due time, and each Arm sets a single due time
            /// with no period.
            /// </summary>
            private readonly Timer m_timer;

            public SchedulerEntry(string jobName, string label, DateTime startTime, DateTime? endTime, CronExpression cron, string functionName, string program, string misfireInstruction, object[] parameters, CallbackService callbacks)
            {
                JobName = jobName;
                Label = label;
                m_startTime = startTime;
                m_endTime = endTime;
                m_cron = cron;
                FunctionName = functionName;
                Program = program;
                MisfireInstruction = misfireInstruction;
                m_parameters = parameters;
                m_callbacks = callbacks;
                m_timer = new Timer(Fire);
            }

            public string JobName { get; }
            public string Label { get; }
            public string CronExpression => m_cron.CronExpressionString;
            public string FunctionName { get; }
            public string Program { get; }
            public string MisfireInstruction { get; }
            public DateTimeOffset? NextFireTime { get; private set; }

            public void Arm()
            {
                lock (this)
                {
                    var now = DateTimeOffset.Now;
                    // Gives the next cron time after the later of now and the start time; for
                    // example, with an hourly cron, a 12:00 start and now at 10:00, this gives
                    // 13:00.
                    NextFireTime = m_cron.GetTimeAfter(now > m_startTime ? now : m_startTime);
                    // With no end time the lifted comparison is false, so the job has no end; a
                    // time past the end stops the job from coming due.
                    if (NextFireTime > m_endTime)
                        NextFireTime = null;
                    if (NextFireTime == null)
                        return;
                    // A timer waits at most int.MaxValue ms; Fire re-arms when it woke before the time.
                    double delay = Math.Min((NextFireTime.Value - now).TotalMilliseconds, int.MaxValue);
                    // For example, a time 40 days away first waits about 24.8 days; Fire then
                    // finds it not yet due, and Arm waits the remaining 15.2 days.
                    m_timer.Change((long)Math.Max(delay, 0), Timeout.Infinite);
                }
            }

            /// <summary>
            /// Clearing NextFireTime also makes a timer callback already under way return without
            /// queuing anything.
            /// </summary>
            public void Disarm()
            {
                lock (this)
                {
                    NextFireTime = null;
                    m_timer.Change(Timeout.Infinite, Timeout.Infinite);
                }
            }

            /// <summary>
            /// Disarm runs before the timer is disposed, so a callback already running finds no
            /// fire time.
            /// </summary>
            public void Dispose()
            {
                Disarm();
                m_timer.Dispose();
            }

            /// <summary>
            /// Takes only the entry's lock, the same order service calls use (map lock, then entry
            /// lock).
            /// </summary>
            private void Fire(object state)
            {
                lock (this)
                {
                    if (NextFireTime == null)
                        return;
                    // A wake-up before the time, caused by the capped delay, queues nothing and
                    // only arms the timer again.
                    if (NextFireTime <= DateTimeOffset.Now)
                    {
                        // The kernel service is looked up when the callback runs, not when it is
                        // queued, and each run passes the entry's same parameter array.
                        m_callbacks.EnqueueCallback(new ActionCallback("Scheduler " + JobName,
                            () => ServiceLocator.Instance.GetService<IKernelService>().ExecuteFunction(FunctionName, m_parameters)));
                    }
                    // Arms again from the current time, so cron times that passed while this
                    // wake-up was late are skipped rather than caught up.
                    Arm();
                }
            }
        }
    }
}
