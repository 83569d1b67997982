using System;
using System.Diagnostics;

namespace Brarito.Core
{
    public class ExecutionTimer : IDisposable
    {
        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();

        public TimeSpan Elapsed
        {
            get { return _stopwatch.Elapsed; }
        }

        public void Dispose()
        {
            _stopwatch.Stop();
        }
    }
}
