/*
 * Bridges script timer calls to the registered ITimerService, which holds the named timers; this
 * class keeps no state of its own. Creation converts the script's due time and period to nullable
 * integers and wraps the script callback. The other functions look timers up by name, and stop,
 * start and period changes are skipped silently when the name is unknown. Reset has no kernel
 * name, so only engine code can call it.
 */
using System.Threading;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.KioskEngine.Kernel
{
  public delegate bool KillHandler( Brarito.Lua.LuaTable processes );

  internal delegate void TimerFiredHandler();

  internal static class TimerFunctions
  {
    [KernelFunction( Name = "kernel.timerwait" )]
    internal static void TimerWait( int milliseconds )
    {
      ServiceLocator.Instance.GetService<ITimerService>().Wait( milliseconds );
    }

    [KernelFunction( Name = "kernel.timercreate" )]
    internal static void CreateTimer( string name, object dueTime, object period, TimerFiredHandler timerHandler )
    {
      ITimerService service = ServiceLocator.Instance.GetService<ITimerService>();
      // A null due time or period reaches the service as no value. Any other value, such as 1500.0
      // or "1500", goes through Convert.ToInt32, which rounds halves to even (2.5 becomes 2) and
      // throws on non-numeric text.
      int? dueTime1;
      if ( dueTime == null )
        dueTime1 = new int?();
      else
        dueTime1 = new int?( System.Convert.ToInt32( dueTime ) );
      int? period1;
      if ( period == null )
        period1 = new int?();
      else
        period1 = new int?( System.Convert.ToInt32( period ) );
      // The timer state object is ignored; each firing calls the script handler with no arguments.
      TimerCallback timerCallback = (TimerCallback) (o => timerHandler());
      service.CreateTimer( name, dueTime1, period1, timerCallback );
    }

    [KernelFunction( Name = "kernel.timerstop" )]
    internal static void StopTimer( string name )
    {
      ITimer timer = ServiceLocator.Instance.GetService<ITimerService>().GetTimer( name );
      if ( timer == null )
        return;
      timer.Stop();
    }

    [KernelFunction( Name = "kernel.timerstart" )]
    internal static void StartTimer( string name )
    {
      ITimer timer = ServiceLocator.Instance.GetService<ITimerService>().GetTimer( name );
      if ( timer == null )
        return;
      timer.Start();
    }

    [KernelFunction( Name = "kernel.timerstartall" )]
    internal static void StartAllTimers()
    {
      ServiceLocator.Instance.GetService<ITimerService>().StartAll();
    }

    [KernelFunction( Name = "kernel.timerstopall" )]
    internal static void StopAllTimers()
    {
      ServiceLocator.Instance.GetService<ITimerService>().StopAll();
    }

    [KernelFunction( Name = "kernel.timerremove" )]
    internal static void RemoveTimer( string name )
    {
      ServiceLocator.Instance.GetService<ITimerService>().RemoveTimer( name );
    }

    [KernelFunction( Name = "kernel.timerexists" )]
    internal static bool TimerExists( string name )
    {
      return ServiceLocator.Instance.GetService<ITimerService>().GetTimer( name ) != null;
    }

    [KernelFunction( Name = "kernel.gettimerperiod" )]
    internal static int? GetTimerPeriod( string name )
    {
      // An unknown name yields 0, while a known timer returns its Period, which can itself be
      // null.
      int? nullable = new int?( 0 );
      ITimer timer = ServiceLocator.Instance.GetService<ITimerService>().GetTimer( name );
      if ( timer != null )
        nullable = timer.Period;
      return nullable;
    }

    /// <summary>
    /// Writes the named timer's period and then its due time, passing null values through
    /// unchanged; an unknown name does nothing.
    /// </summary>
    [KernelFunction( Name = "kernel.set_timer_period_and_duetime" )]
    internal static void GetTimerPeriod( string timerName, int? period, int? dueTime )
    {
      ITimer timer = ServiceLocator.Instance.GetService<ITimerService>().GetTimer( timerName );
      if ( timer == null )
        return;
      timer.Period = period;
      timer.DueTime = dueTime;
    }

    /// <summary>
    /// Clears every timer held by the service.
    /// </summary>
    internal static void Reset()
    {
      ServiceLocator.Instance.GetService<ITimerService>().Reset();
    }
  }
}
