using System;
using System.Collections.Generic;

namespace Brarito.KioskEngine.ComponentModel
{
    /// <summary>
    /// Cron-style jobs that call a Lua function of a program when they fire.
    /// </summary>
    public interface ISchedulerService
    {
        void Start();
        void Shutdown();
        void Clear();
        void AddScheduleEntry(string jobName, string label, DateTime startTime, DateTime? endTime, string cronExpression, string functionName, string programName, string misfireInstruction, object[] parameters);
        bool RemoveScheduleEntry(string jobName);
        IEnumerable<ISchedulerEntry> GetScheduleEntries();
        ISchedulerEntry GetScheduleEntry(string jobName);
    }
}
