/*
 * Exposes the scheduler service to Lua scripts as kernel functions named "scheduler_services.*".
 * Each function looks up ISchedulerService through the service locator on every call. When no
 * scheduler is registered, the function does nothing, or returns false or null. AddScheduleEntry
 * converts Lua values into the service's typed arguments before forwarding them. The two getters
 * convert scheduler entries back into Lua tables on the kernel's Lua runtime, and both use the
 * same field layout.
 */
using System;
using System.Collections.Generic;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Lua;

namespace Brarito.KioskEngine.Kernel
{
    internal static class SchedulerFunctions
    {
        /// <summary>
        /// Start, Shutdown and Clear only pass the call through, so calling them with no scheduler
        /// registered does nothing and raises no error.
        /// </summary>
        [KernelFunction(Name = "scheduler_services.start")]
        internal static void Start()
        {
            ISchedulerService service = Brarito.Core.ServiceLocator.Instance.GetService<ISchedulerService>();
            if (service == null)
                return;
            service.Start();
        }

        [KernelFunction(Name = "scheduler_services.shutdown")]
        internal static void Shutdown()
        {
            ISchedulerService service = Brarito.Core.ServiceLocator.Instance.GetService<ISchedulerService>();
            if (service == null)
                return;
            service.Shutdown();
        }

        [KernelFunction(Name = "scheduler_services.clear")]
        internal static void Clear()
        {
            ISchedulerService service = Brarito.Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.ISchedulerService>();
            if (service == null)
                return;
            service.Clear();
        }

        /// <summary>
        /// Returns false in two cases: when no scheduler is registered and when the service itself
        /// returns false, so a caller cannot tell these apart.
        /// </summary>
        [KernelFunction(Name = "scheduler_services.remove_entry")]
        internal static bool RemoveScheduleEntry(string jobname)
        {
            ISchedulerService service = Brarito.Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.ISchedulerService>();
            if (service == null)
                return false;
            return service.RemoveScheduleEntry(jobname);
        }

        /// <summary>
        /// startTime and endTime are used only when they are Lua tables, which are converted with
        /// ToDateTime. Any other value, including a string, counts as absent.
        /// </summary>
        [KernelFunction(Name = "scheduler_services.add_entry")]
        internal static void AddScheduleEntry(string jobname, string label, object startTime, object endTime, string cronExpression, string functionName, string programName, string misfireInstruction, object parameters)
        {
            ISchedulerService service = Brarito.Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.ISchedulerService>();
            if (service == null)
                return;
            // Both times start as null. A missing start time is later replaced by DateTime.UtcNow,
            // so a nil startTime means the entry starts when this call is made. A missing end time
            // stays null.
            DateTime? nullable1 = new DateTime?();
            DateTime? nullable2 = new DateTime?();
            LuaTable lua1 = startTime as LuaTable;
            if (lua1 != null)
                nullable1 = lua1.ToDateTime();
            LuaTable lua2 = endTime as LuaTable;
            if (lua2 != null)
                nullable2 = lua2.ToDateTime();
            // Flattens parameters into an object array. Null gives an empty array, and a non-table
            // value becomes one element. A table contributes its values in the order its Keys
            // collection yields them, and the keys are dropped. For example, {"a","b"} gives two
            // arguments and 5 gives the single argument 5.
            List<object> objectList = new List<object>();
            if (parameters != null)
            {
                LuaTable lua3 = parameters as LuaTable;
                if (lua3 != null)
                {
                    foreach (object key in lua3.Keys)
                        objectList.Add(lua3[key]);
                }
                else
                    objectList.Add(parameters);
            }
            ISchedulerService schedulerService = service;
            string jobName = jobname;
            string label1 = label;
            DateTime? nullable3 = nullable1;
            DateTime dateTime = nullable3.HasValue ? nullable3.GetValueOrDefault() : DateTime.UtcNow;
            DateTime? endTime1 = nullable2;
            string cronExpression1 = cronExpression;
            string functionName1 = functionName;
            string programName1 = programName;
            string misfireInstruction1 = misfireInstruction;
            object[] objArray = objectList.ToArray();
            schedulerService.AddScheduleEntry(jobName, label1, dateTime, endTime1, cronExpression1, functionName1, programName1, misfireInstruction1, objArray);
        }

        /// <summary>
        /// Returns null when the kernel service or the scheduler is missing. The kernel check comes
        /// first because the tables are built on KernelService.Instance.LuaRuntime. An empty
        /// scheduler gives an empty table, not null.
        /// </summary>
        [KernelFunction(Name = "scheduler_services.get_entries")]
        internal static LuaTable GetScheduleEntries()
        {
            if (Brarito.Core.ServiceLocator.Instance.GetService<IKernelService>() == null)
                return null;
            ISchedulerService service = Brarito.Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.ISchedulerService>();
            if (service == null)
                return null;
            int num = 1;
            LuaTable luaTable1 = new LuaTable(KernelService.Instance.LuaRuntime);
            foreach (ISchedulerEntry schedulerEntry in service.GetScheduleEntries())
            {
                new ErrorList();
                LuaTable luaTable2 = CreateResultTable(schedulerEntry.JobName);
                luaTable2["results"] = luaTable1;
                LuaTable luaTable3 = new LuaTable(KernelService.Instance.LuaRuntime);
                luaTable3["id"] = schedulerEntry.JobName;
                // status is always "Pending", and executiontime and priority are always empty
                // strings. starttime holds the entry's cron expression.
                luaTable3["status"] = "Pending";
                luaTable3["label"] = schedulerEntry.Label;
                luaTable3["program"] = schedulerEntry.Program;
                luaTable3["function"] = schedulerEntry.FunctionName;
                luaTable3["starttime"] = schedulerEntry.CronExpression;
                luaTable3["executiontime"] = string.Empty;
                luaTable3["priority"] = string.Empty;
                luaTable3["misfireinstruction"] = schedulerEntry.MisfireInstruction;
                // num starts at 1 and is incremented after each use, so entries go to keys 1, 2, 3
                // and so on in enumeration order, which follows Lua's array convention.
                luaTable1[num++] = luaTable3;
            }
            return luaTable1;
        }

        /// <summary>
        /// Builds the same fields as GetScheduleEntries for one entry. Returns null when the kernel
        /// service or the scheduler is missing, or when no entry has that job name.
        /// </summary>
        [KernelFunction(Name = "scheduler_services.get_entry")]
        internal static LuaTable GetScheduleEntry(string jobname)
        {
            if (Brarito.Core.ServiceLocator.Instance.GetService<IKernelService>() == null)
                return null;
            ISchedulerService service = Brarito.Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.ISchedulerService>();
            if (service == null)
                return null;
            ISchedulerEntry scheduleEntry = service.GetScheduleEntry(jobname);
            if (scheduleEntry == null)
                return null;
            LuaTable luaTable = new LuaTable(KernelService.Instance.LuaRuntime);
            luaTable["id"] = scheduleEntry.JobName;
            luaTable["status"] = "Pending";
            luaTable["label"] = scheduleEntry.Label;
            luaTable["program"] = scheduleEntry.Program;
            luaTable["function"] = scheduleEntry.FunctionName;
            luaTable["starttime"] = scheduleEntry.CronExpression;
            luaTable["executiontime"] = string.Empty;
            luaTable["priority"] = string.Empty;
            luaTable["misfireinstruction"] = scheduleEntry.MisfireInstruction;
            return luaTable;
        }

        /// <summary>
        /// Builds a table with success set to true, job_id set to the given name and an empty
        /// errors table, all on the kernel's Lua runtime.
        /// </summary>
        private static LuaTable CreateResultTable(string jobname)
        {
            LuaTable luaJobScheduleResults = new LuaTable(KernelService.Instance.LuaRuntime);
            luaJobScheduleResults["success"] = true;
            luaJobScheduleResults["job_id"] = jobname;
            LuaTable luaTable = new LuaTable(KernelService.Instance.LuaRuntime);
            luaJobScheduleResults["errors"] = luaTable;
            return luaJobScheduleResults;
        }
    }
}
