/*
 * Bridges the update manager service to Lua kernel functions that force a subscription publish or
 * a scheduled event, report subscription state, run a command and list downloads. Every function
 * resolves IUpdateManagerService on each call and returns null when it is absent. Otherwise it
 * turns the service's ErrorList into a table with success and errors keys through
 * CreateResultTable, then adds its own output fields. Collections are copied into new Lua tables
 * indexed from 1, so scripts can walk them as sequences.
 */
using System.Collections.ObjectModel;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Lua;
using Brarito.UpdateServices.Proxy.ComponentModel;

namespace Brarito.UpdateServices.Kernel
{
    public static class UpdateManagerServiceFunctions
    {
        [KernelFunction(Name = "kernel.updmgrsvc_forcesubscriptionpublish")]
        internal static LuaTable ForceSubscriptionPublish()
        {
            IUpdateManagerService service = ServiceLocator.Instance.GetService<IUpdateManagerService>();
            if (service == null)
                return null;
            ErrorList errors = service.ForceSubscriptionPublish();
            return CreateResultTable(errors);
        }

        [KernelFunction(Name = "kernel.updmgrsvc_forcescheduleevent")]
        internal static LuaTable ForceScheduleEvent(string name)
        {
            IUpdateManagerService service = ServiceLocator.Instance.GetService<IUpdateManagerService>();
            if (service == null)
                return null;
            bool running;
            // running comes back through an out parameter and is added after the result table is
            // built, so is_running is present even when errors were reported.
            ErrorList errors = service.ForceScheduleEvent(name, out running);
            LuaTable table = CreateResultTable(errors);
            table["is_running"] = running;
            return table;
        }

        [KernelFunction(Name = "kernel.updmgrsvc_getsubscriptionstate")]
        internal static LuaTable GetSubscriptionState()
        {
            IUpdateManagerService service = ServiceLocator.Instance.GetService<IUpdateManagerService>();
            if (service == null)
                return null;
            System.DateTime lastRun;
            string state;
            ErrorList errors = service.GetSubscriptionState(out lastRun, out state);
            LuaTable table = CreateResultTable(errors);
            // lastRun is converted with DateTime.ToString() and no format, so the text follows the
            // current culture. Any script that parses or compares it depends on that culture.
            table["last_run"] = lastRun.ToString();
            table["state"] = state;
            return table;
        }

        [KernelFunction(Name = "kernel.updmgrsvc_executecommand")]
        internal static LuaTable ExecuteCommand(string command)
        {
            IUpdateManagerService service = ServiceLocator.Instance.GetService<IUpdateManagerService>();
            if (service == null)
                return null;
            ReadOnlyCollection<string> messages;
            ErrorList errors = service.ExecuteCommand(command, out messages);
            LuaTable table = CreateResultTable(errors);
            LuaTable messagesTable = (LuaTable) ServiceLocator.Instance.GetService<IKernelService>().NewTable();
            // Lua sequences start at 1. The counter advances once per message, which keeps the
            // order the service returned.
            int index = 1;
            foreach(string message in messages)
                messagesTable[index++] = message;
            table["messages"] = messagesTable;
            return table;
        }

        [KernelFunction(Name = "kernel.updmgrsvc_getdownloads")]
        internal static LuaTable GetDownloads()
        {
            IUpdateManagerService service = ServiceLocator.Instance.GetService<IUpdateManagerService>();
            if (service == null)
                return null;
            ReadOnlyCollection<IDownloadData> data;
            ErrorList errors = service.GetDownloadState(out data);
            LuaTable table = CreateResultTable(errors);
            IKernelService kernelService = ServiceLocator.Instance.GetService<IKernelService>();
            LuaTable downloadListTable = (LuaTable) kernelService.NewTable();
            int index = 1;
            // Builds one subtable per download, in the order the service returned them. The id and
            // the times become strings, while the status, job type and byte counts are passed
            // through unchanged.
            foreach (IDownloadData download in data)
            {
                LuaTable download_table = (LuaTable) kernelService.NewTable();
                download_table["id"] = download.Id.ToString();
                download_table["name"] = download.Name;
                download_table["owner"] = download.Owner;
                download_table["status"] = download.Status;
                download_table["job_type"] = download.JobType;
                download_table["total_bytes"] = download.TotalBytes;
                download_table["start_time"] = download.StartTime.ToString();
                // When FinishTime is null, the key is set to null, which Lua reads as nil, instead
                // of being converted to text like the other times.
                download_table["finish_time"] = download.FinishTime != null ? download.FinishTime.ToString() : null;
                download_table["modified_time"] = download.ModifiedTime.ToString();
                download_table["total_bytes_transferred"] = download.TotalBytesTransferred;
                downloadListTable[index++] = download_table;
            }
            table["downloads"] = downloadListTable;
            return table;
        }

        /// <summary>
        /// Has the same shape as the configuration helper. success is the inverse of ContainsError,
        /// and errors maps each code to its description, so a repeated code keeps the last one.
        /// </summary>
        private static LuaTable CreateResultTable(ErrorList errors)
        {
            IKernelService kernelService = ServiceLocator.Instance.GetService<IKernelService>();
            LuaTable table = (LuaTable) kernelService.NewTable();
            table["success"] = !errors.ContainsError();
            LuaTable resultTable = (LuaTable) kernelService.NewTable();
            foreach (Error error in errors)
                resultTable[error.Code] = error.Description;
            table["errors"] = resultTable;
            return table;
        }
    }
}
