// Stands in for the update manager service, which the engine reaches through Brarito.UpdateManager.Client
// (035's proxy, 006's kernel.updmgrsvc_* functions). It answers the client's commands over the IPC framework:
// "schedule force-event <name>" starts the event (answers True), "dvd-data publish" publishes the DVD data
// flat files at once (the last run becomes now), "dvd-data state" answers the last run and the state, and
// "download list" answers its download jobs: it runs none, so the list is empty.
// Run: mono UpdateManagerService.exe [rcp://localhost:7004]; it serves until it is ended.
using System;
using System.Globalization;
using System.Threading;
using Brarito.IPC.Framework;
using Brarito.UpdateManager.ComponentModel;

namespace UpdateManagerService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            IPCProtocol protocol = IPCProtocol.Parse(args.Length > 0 ? args[0] : "rcp://localhost:7004");
            CommandRepository.AssemblyPatterns = new[] { "UpdateManagerService.exe", "Brarito.IPC.Framework.dll" };
            IPCServiceHost.Create(protocol, "Update Manager Service (stand-in)", "1.0", string.Empty, 1, 3, 8192, 64, 5).Start();
            Console.WriteLine("Listening on " + protocol);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    [Command("schedule")]
    public class ScheduleCommand
    {
        [CommandForm(Name = "force-event")]
        public string ForceEvent(CommandContext context)
        {
            Console.WriteLine("Event forced: " + string.Join(" ", context.Parameters));
            return bool.TrueString;
        }
    }

    [Command("dvd-data")]
    public class DvdDataCommand
    {
        private static DateTime s_lastRun = DateTime.MinValue;

        [CommandForm(Name = "publish")]
        public void Publish(CommandContext context)
        {
            s_lastRun = DateTime.Now;
        }

        [CommandForm(Name = "state")]
        public void State(CommandContext context)
        {
            context.Messages.Add(s_lastRun.ToString("o", CultureInfo.InvariantCulture));
            context.Messages.Add(SubscriptionState.Idle.ToString());
        }
    }

    [Command("download")]
    public class DownloadCommand
    {
        [CommandForm(Name = "list")]
        public void List(CommandContext context)
        {
        }
    }
}
