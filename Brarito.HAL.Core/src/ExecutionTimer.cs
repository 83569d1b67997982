using System;
using System.Diagnostics;

namespace Brarito.HAL.Core
{
    /// <summary>
    /// Timing starts at construction, and Dispose stops the watch, so ElapsedMilliseconds stays
    /// fixed once a using block ends.
    /// </summary>
    public sealed class ExecutionTimer : IDisposable
    {
        private readonly Stopwatch m_watch = Stopwatch.StartNew();

        public long ElapsedMilliseconds
        {
            get { return m_watch.ElapsedMilliseconds; }
        }

        public void Dispose()
        {
            m_watch.Stop();
        }
    }
}
