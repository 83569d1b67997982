/*
 * Keeps a process-wide table of named stopwatches that scripts create, start, stop, query and
 * remove through kernel functions. Each function looks the name up first. When the name is unknown
 * it does nothing, or returns false, 0 or null, so a stopwatch must be created before any other
 * call can affect it.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.KioskEngine.Kernel
{
  public delegate void HitHandler();

  internal static class StopwatchFunctions
  {
    /// <summary>
    /// Shared by every function here for the life of the process; string keys use the default
    /// ordinal, case-sensitive comparison, so "Lap" and "lap" are different stopwatches.
    /// </summary>
    private static readonly IDictionary<string, Stopwatch>
      m_stopwatches = new Dictionary<string, Stopwatch>();

    [KernelFunction( Name = "kernel.stopwatchcreate" )]
    internal static void CreateStopwatch( string name )
    {
      // Creating an existing name keeps the old stopwatch and its elapsed time instead of
      // resetting it.
      if ( m_stopwatches.ContainsKey( name ) )
        return;
      m_stopwatches[ name ] = new Stopwatch();
    }

    [KernelFunction( Name = "kernel.stopwatchremove" )]
    internal static void RemoveStopwatch( string name )
    {
      if ( !m_stopwatches.ContainsKey( name ) )
        return;
      // Stopped before it is dropped; creating the same name again begins from zero.
      m_stopwatches[ name ].Stop();
      m_stopwatches.Remove( name );
    }

    [KernelFunction( Name = "kernel.stopwatchstart" )]
    internal static void StartStopwatch( string name )
    {
      if ( !m_stopwatches.ContainsKey( name ) )
        return;
      m_stopwatches[ name ].Start();
    }

    [KernelFunction( Name = "kernel.stopwatchstop" )]
    internal static void StopStopwatch( string name )
    {
      if ( !m_stopwatches.ContainsKey( name ) )
        return;
      m_stopwatches[ name ].Stop();
    }

    [KernelFunction( Name = "kernel.stopwatchisrunning" )]
    internal static bool IsStopwatchRunning( string name )
    {
      return m_stopwatches.ContainsKey( name ) && m_stopwatches[ name ].IsRunning;
    }

    [KernelFunction( Name = "kernel.stopwatchgetmilliseconds" )]
    internal static long GetMilliseconds( string name )
    {
      return m_stopwatches.ContainsKey( name ) ? m_stopwatches[ name ].ElapsedMilliseconds : 0L;
    }

    [KernelFunction( Name = "kernel.stopwatchformat" )]
    internal static string GetFormattedTimespan( string name )
    {
      // TimeSpan.ToString uses the constant format, e.g. 1.5 seconds gives "00:00:01.5000000".
      return m_stopwatches.ContainsKey( name ) ? m_stopwatches[ name ].Elapsed.ToString() : null;
    }
  }
}
