/*
 * Fires a handler once at the next occurrence of a given local hour, by recomputing the interval
 * of a non-repeating timer on each ScheduleAtNext call.
 */
using System;
using System.Timers;

namespace Brarito.HAL.Core
{
    /// <summary>
    /// A one-shot timer that fires at the next whole local clock hour asked for.
    /// </summary>
    public class BraritoTimer
    {
        /// <summary>
        /// With AutoReset off, the timer fires once, so the next run needs another ScheduleAtNext
        /// call.
        /// </summary>
        private readonly Timer m_timer = new Timer { AutoReset = false };

        public BraritoTimer(string name, ElapsedEventHandler handler)
        {
            Name = name;
            m_timer.Elapsed += handler;
        }

        public string Name { get; private set; }

        public void ScheduleAtNext(int hour)
        {
            DateTime now = DateTime.Now;
            DateTime next = now.Date.AddHours(hour);
            // An hour equal to now counts as past: at 14:30, hour 9 gives tomorrow 09:00, an
            // 18.5-hour interval.
            if (next <= now)
                next = next.AddDays(1);
            m_timer.Interval = (next - now).TotalMilliseconds;
            m_timer.Start();
        }

        public void Disable()
        {
            m_timer.Stop();
        }
    }
}
