using System;
using System.Diagnostics;
using System.Threading;

namespace Brarito.HAL.Core
{
    /// <summary>
    /// Two ways to pause: Wait sleeps and gives up the thread, while SpinWait busy-loops until the
    /// span passes and keeps the CPU busy.
    /// </summary>
    public static class PerfFunctions
    {
        public static void Wait(int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }

        public static void SpinWait(int milliseconds)
        {
            SpinWait(TimeSpan.FromMilliseconds(milliseconds));
        }

        public static void SpinWait(TimeSpan span)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // The elapsed time is checked after each batch of 100 spins, so the wait can run
            // slightly past the span.
            while (watch.Elapsed < span)
                Thread.SpinWait(100);
        }
    }
}
