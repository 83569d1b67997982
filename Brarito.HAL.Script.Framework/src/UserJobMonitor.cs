/*
 * Single shared instance that records when the last user job was registered; LastJob stays null
 * until RegisterLastJob first runs and then holds the local time.
 */
using System;
using Brarito.HAL.Core;

namespace Brarito.HAL.Script.Framework
{
  public class UserJobMonitor
  {
    public static UserJobMonitor Instance { get { return Singleton<UserJobMonitor>.Instance; } }

    public DateTime? LastJob { get; private set; }

    internal void RegisterLastJob()
    {
      LastJob = DateTime.Now;
    }

    private UserJobMonitor()
    {
    }
  }
}
