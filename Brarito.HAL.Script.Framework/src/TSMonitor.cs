/*
 * When the controller configuration enables it, launches a touch-screen monitor tool during two
 * daily hour windows, 7 to 10 and 15 to 23. If Start runs inside a window, it launches the tool at
 * once and arms the end timer. Otherwise it arms the start timer for the next window's opening
 * hour. After that, the start callback launches the tool and arms the end timer, and the end
 * callback arms the start timer for the next window.
 */
using System.Threading;

namespace Brarito.HAL.Script.Framework
{
  using Controller.Framework;
  using Core;
  using System;

  internal class TSMonitor
  {
    internal static TSMonitor Instance { get { return Singleton<TSMonitor>.Instance;  }}

    private readonly Window Morning;
    private readonly Window Late;

    private readonly BraritoTimer StartTimer;
    private readonly BraritoTimer EndTimer;

    internal void Start()
    {
      Enabled = ControllerConfiguration.Instance.EnableTouchScreenMonitor;

      if (!Enabled) { return; }

      var curHour = DateTime.Now;
      if (Morning.Includes(curHour))
      {
        EndTimer.ScheduleAtNext(Morning.End);
        Launch();
        return;
      }

      if (Late.Includes(curHour))
      {
        EndTimer.ScheduleAtNext(Late.End);
        Launch();
        return;
      }

      // A time before 7 or from 23 on waits for Morning, and a time from 10 up to 15 falls through
      // to Late; at 12:30, for example, the start timer is set for 15.
      if (curHour.Hour < Morning.Start || curHour.Hour >= Late.End)
      {
        StartTimer.ScheduleAtNext(Morning.Start);
        return;
      }

      StartTimer.ScheduleAtNext(Late.Start);
    }

    internal void Stop()
    {
      if (Enabled)
      {
        StartTimer.Disable();
        EndTimer.Disable();
      }
    }

    private void Launch()
    {
      try
      {
        var starter = new ProcessStarter("halutilities", "c:\\Program Files\\Brarito\\hal-tools\\halutilities.exe", "-tsMonitor:20");
        starter.Run();
      }
      catch (Exception ex)
      {
        LogHelper.Instance.Log("Starter caught an exception.", ex);
      }
    }

    private void WindowStart(object source, System.Timers.ElapsedEventArgs e)
    {
      StartTimer.Disable();
      LogHelper.Instance.Log("Touch start timer: launch monitor."); 
      // The window is worked out from the hour at which the timer fired, so a start that fires
      // outside hour 7 is treated as Late.
      var isMorning = (DateTime.Now.Hour == Morning.Start);

      Launch();

      var hour = isMorning ? Morning.End : Late.End;   
      EndTimer.ScheduleAtNext(hour);
    }

    private void WindowEnd(object source, System.Timers.ElapsedEventArgs e)
    {
      LogHelper.Instance.Log("TSMonitor: window end timer.");
      EndTimer.Disable();

      var isLate = (DateTime.Now.Hour == Late.End);

      var hour = isLate ? Morning.Start : Late.Start;
      StartTimer.ScheduleAtNext(hour);
    }

    private class Window
    {
      internal readonly int Start;
      internal readonly int End;

      internal bool Includes(DateTime time)
      {
        // The end hour is excluded: in Morning, 9:59 counts as inside and 10:00 does not.
        return time.Hour >= Start && time.Hour < End;
      }

      internal Window(int start, int end)
      {
        Start = start;
        End = end;
      }
    }

    private TSMonitor()
    {
      StartTimer = new BraritoTimer("Start TS Monitor", WindowStart);
      EndTimer = new BraritoTimer("End TS Monitor", WindowEnd);
      Morning = new Window(7, 10);
      Late = new Window(15, 23);
    }

    private bool Enabled { get; set; }
  }
}
