/*
 * Sends text command lines to a hardware service through one IPC client and turns the replies into
 * results, jobs and config values. Every call goes through Execute, which copies the reply's
 * errors into a HardwareCommandResult and hands back only the first reply message. Most hardware
 * operations go through Schedule. ScheduleJob sends a "job schedule" line, its answer is parsed as
 * JSON into a HardwareJob, and the operation's arguments are then pushed onto that job one by one.
 * Each job built here keeps a reference to this service, and config reads fall back to a default
 * when nothing usable comes back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brarito.Core;
using Brarito.HAL.Component.Model;
using Brarito.IPC.Framework;

namespace Brarito.HAL.Client
{
    /// <summary>
    /// The HAL service at an rcp:// address. Hardware work is done by named programs run as jobs: each call
    /// schedules its program (suspended until resumed) and pushes the program's arguments onto the job's stack.
    /// </summary>
    public class HardwareService
    {
        /// <summary>
        /// Default wait for a reply, in milliseconds: 30000 is 30 seconds.
        /// </summary>
        private const int Timeout = 30000;
        /// <summary>
        /// One client is shared by every command. It is built once in the constructor and never
        /// replaced.
        /// </summary>
        private readonly IPCServiceClient m_client;

        /// <summary>
        /// Each command waits up to timeout milliseconds for its answer.
        /// </summary>
        public HardwareService(IPCProtocol protocol, int timeout = Timeout)
        {
            m_client = new IPCServiceClient(protocol, timeout);
        }

        /// <summary>
        /// Each read sends a fresh config query, with no caching, so every access costs a round
        /// trip; a failed query gives the fallback shown.
        /// </summary>
        public bool HasABEDevice { get { return GetValue("HasABEDevice", false); } }
        public bool SupportsRouterReset { get { return GetValue("SupportsRouterReset", false); } }
        public DateTime? IRHardwareInstalled { get { return GetValue<DateTime?>("IRHardwareInstalled", null); } }
        public CameraGeneration CurrentCameraGeneration { get { return GetValue("CameraGeneration", CameraGeneration.None); } }
        public BarcodeServices BarcodeDecoder { get { return GetValue("BarcodeDecoder", BarcodeServices.None); } }

        public HardwareCommandResult ScheduleJob(string name, string label, bool enableDebugging, HardwareJobSchedule schedule, out HardwareJob job)
        {
            string answer;
            // The name and label are wrapped in double quotes, and the debug flag is written as
            // "True" or "False". The null label that Schedule passes becomes just the two quote
            // characters, because concatenating null adds nothing.
            string line = string.Format("job schedule name: {0} label: {1} priority: {2} debugging: {3}", Quote(name), Quote(label), schedule.Priority, enableDebugging);
            // The start time is sent in the sortable "s" form, year-month-dayThour:minute:second,
            // and is left out entirely when no start time is set.
            if (schedule.StartTime.HasValue)
                line += " startTime: " + Quote(schedule.StartTime.Value.ToString("s"));
            HardwareCommandResult result = Execute(line, out answer);
            // A failed schedule gives a null job, and Schedule relies on this to skip its pushes.
            job = result.Success ? ToJob(answer) : null;
            return result;
        }

        public HardwareCommandResult Init(HardwareJobSchedule schedule, out HardwareJob job) { return Schedule("init", schedule, out job); }
        /// <summary>
        /// An array argument is pushed as one value followed by its length, so the count ends up on
        /// top. A null array throws before anything is sent, because its length is read first.
        /// </summary>
        public HardwareCommandResult Vend(string[] barcodes, HardwareJobSchedule schedule, out HardwareJob job) { return Schedule("vend", schedule, out job, barcodes, barcodes.Length); }
        /// <summary>
        /// Pairs flattens the locations into deck, slot, deck, slot, and the location count is
        /// pushed last.
        /// </summary>
        public HardwareCommandResult Vend(List<Location> locations, HardwareJobSchedule schedule, out HardwareJob job) { return Schedule("vend-locations", schedule, out job, Pairs(locations), locations.Count); }
        public HardwareCommandResult PreposVend(HardwareJobSchedule schedule, string[] barcodes, out HardwareJob job) { return Schedule("prepos-vend", schedule, out job, barcodes, barcodes.Length); }
        public HardwareCommandResult CheckPicker(HardwareJobSchedule schedule, out HardwareJob job) { return Schedule("check-picker", schedule, out job); }
        public HardwareCommandResult ResetLocations(List<Location> locations, HardwareJobSchedule schedule, out HardwareJob job) { return Schedule("reset-locations", schedule, out job, Pairs(locations), locations.Count); }
        /// <summary>
        /// The slot is pushed before the deck, so the deck is on top; FileMarkerDisk uses the same
        /// order.
        /// </summary>
        public HardwareCommandResult VendUnknown(int deck, int slot, HardwareJobSchedule schedule, out HardwareJob job) { return Schedule("vend-unknown", schedule, out job, slot, deck); }
        public HardwareCommandResult Return(HardwareJobSchedule schedule, out HardwareJob job) { return Schedule("return", schedule, out job); }
        public HardwareCommandResult ReturnUnknown(HardwareJobSchedule schedule, string returnTime, out HardwareJob job) { return Schedule("return-unknown", schedule, out job, returnTime); }
        /// <summary>
        /// The values are pushed in the order start deck, end deck, first slot, last slot.
        /// </summary>
        public HardwareCommandResult HardSync(SyncRange range, HardwareJobSchedule schedule, out HardwareJob job) { return Schedule("hard-sync", schedule, out job, range.StartDeck, range.EndDeck, range.Slots.Start, range.Slots.End); }
        public HardwareCommandResult SoftSync(HardwareJobSchedule schedule, out HardwareJob job) { return Schedule("soft-sync", schedule, out job); }
        public HardwareCommandResult GetMachineInfo(HardwareJobSchedule schedule, out HardwareJob job) { return Schedule("get-machine-info", schedule, out job); }
        public HardwareCommandResult GetHardwareStatus(HardwareJobSchedule schedule, out HardwareJob job) { return Schedule("hardware-status", schedule, out job); }
        public HardwareCommandResult QlmUnload(HardwareJobSchedule schedule, out HardwareJob job) { return Schedule("qlm-unload", schedule, out job); }
        public HardwareCommandResult Thin(string[] ids, HardwareJobSchedule schedule, out HardwareJob job) { return Schedule("thin", schedule, out job, ids, ids.Length); }
        public HardwareCommandResult QlmUnloadAndThin(string[] ids, HardwareJobSchedule schedule, out HardwareJob job) { return Schedule("qlm-unload-and-thin", schedule, out job, ids, ids.Length); }
        public HardwareCommandResult GetBarcodesInBin(HardwareJobSchedule schedule, out HardwareJob job) { return Schedule("get-barcodes-in-bin", schedule, out job); }
        public HardwareCommandResult GetInventoryStats(HardwareJobSchedule schedule, out HardwareJob job) { return Schedule("get-inventory-stats", schedule, out job); }
        public HardwareCommandResult VMZRemovedThins(HardwareJobSchedule schedule, out HardwareJob job) { return Schedule("vmz-removed-thins", schedule, out job); }
        public HardwareCommandResult GetNonThinsInVMZ(HardwareJobSchedule schedule, out HardwareJob job) { return Schedule("get-non-thins-in-vmz", schedule, out job); }
        public HardwareCommandResult VMZMerchSummary(HardwareJobSchedule schedule, out HardwareJob job) { return Schedule("vmz-merch-summary", schedule, out job); }
        public HardwareCommandResult FileMarkerDisk(int deck, int slot, HardwareJobSchedule schedule, out HardwareJob job) { return Schedule("file-marker-disk", schedule, out job, slot, deck); }
        public HardwareCommandResult ClearMerchStatus(string[] ids, HardwareJobSchedule schedule, out HardwareJob job) { return Schedule("clear-merch-status", schedule, out job, ids, ids.Length); }
        public HardwareCommandResult GetBarcodeVMZPosition(string[] ids, HardwareJobSchedule schedule, out HardwareJob job) { return Schedule("get-barcode-vmz-position", schedule, out job, ids, ids.Length); }
        public HardwareCommandResult ReadFraudDisc(HardwareJobSchedule schedule, out HardwareJob job) { return Schedule("read-fraud-disc", schedule, out job); }
        public HardwareCommandResult PrepForRedeploy(string[] decks, HardwareJobSchedule schedule, out HardwareJob job) { return Schedule("prep-for-redeploy", schedule, out job, decks, decks.Length); }
        public HardwareCommandResult PrepUnloadZone(int rotation, HardwareJobSchedule schedule, out HardwareJob job) { return Schedule("prep-unload-zone", schedule, out job, rotation); }
        /// <summary>
        /// lastDeck goes below rotation, so rotation is on top in both overloads.
        /// </summary>
        public HardwareCommandResult PrepUnloadZone(int rotation, int lastDeck, HardwareJobSchedule schedule, out HardwareJob job) { return Schedule("prep-unload-zone", schedule, out job, lastDeck, rotation); }
        public HardwareCommandResult ResetTouchscreenController(HardwareJobSchedule schedule, out HardwareJob job) { return Schedule("reset-touchscreen-controller", schedule, out job); }
        public HardwareCommandResult PowerCycleRouter(HardwareJobSchedule schedule, out HardwareJob job) { return Schedule("power-cycle-router", schedule, out job); }
        /// <summary>
        /// Although job is passed by ref, it is only written: whatever the caller held is replaced
        /// by the scheduled job or by null.
        /// </summary>
        public HardwareCommandResult RemoveHardwareCorrectionStats(HardwareJobSchedule schedule, ref HardwareJob job) { return Schedule("remove-hardware-correction-stats", schedule, out job); }
        /// <summary>
        /// The statistic is pushed as its enum name string.
        /// </summary>
        public HardwareCommandResult RemoveHardwareCorrectionStats(HardwareCorrectionStatistic stat, HardwareJobSchedule schedule, ref HardwareJob job) { return Schedule("remove-hardware-correction-stats", schedule, out job, stat.ToString()); }

        public HardwareCommandResult ThinVMZ(string[] toBin, string[] rebalances, string[] redeployments, string[] toVmz, HardwareJobSchedule schedule, out HardwareJob job)
        {
            // Each of the four arrays is followed by its own count, in the order toBin,
            // rebalances, redeployments, toVmz, so the toVmz count ends up on top.
            return Schedule("thin-vmz", schedule, out job, toBin, toBin.Length, rebalances, rebalances.Length, redeployments, redeployments.Length, toVmz, toVmz.Length);
        }

        public HardwareCommandResult GetJob(string id, out HardwareJob job)
        {
            string answer;
            // The id is appended without quotes, unlike the names in ScheduleJob.
            HardwareCommandResult result = Execute("job get " + id, out answer);
            job = result.Success ? ToJob(answer) : null;
            return result;
        }

        public HardwareCommandResult GetJobs(out HardwareJob[] jobs)
        {
            string answer;
            HardwareCommandResult result = Execute("job list", out answer);
            // A successful reply that deserializes to null gives an empty array, while a failed
            // command gives null.
            jobs = result.Success ? (answer.ToObject<List<JobInfo>>() ?? new List<JobInfo>()).Select(ToJob).ToArray() : null;
            return result;
        }

        public HardwareCommandResult ResumeAll() { return Execute("job resume-all", out _); }
        public HardwareCommandResult SuspendAll() { return Execute("job suspend-all", out _); }

        /// <summary>
        /// The ref array is assigned only when the job list was read. On failure the caller's array
        /// is left as it was.
        /// </summary>
        public HardwareCommandResult SuspendJobsBelowPriority(HardwareJobPriority priority, ref HardwareJob[] suspended)
        {
            HardwareJob[] jobs;
            HardwareCommandResult result = GetJobs(out jobs);
            if (!result.Success)
                return result;
            var list = new List<HardwareJob>();
            // Picks jobs whose priority enum value is greater than the given one and that are
            // running or not yet started; jobs that are already suspended or finished are skipped.
            foreach (HardwareJob job in jobs.Where(j => j.Priority > priority && (j.Status == HardwareJobStatus.Running || j.Status == HardwareJobStatus.Initial)))
            {
                HardwareCommandResult suspend = job.Suspend();
                // Errors from every suspend attempt are merged into the one result, and the loop
                // carries on. Only jobs that suspended are recorded, so passing the array to
                // ResumeJobs resumes exactly those.
                result.Errors.AddRange(suspend.Errors);
                if (suspend.Success)
                    list.Add(job);
            }
            suspended = list.ToArray();
            return result;
        }

        public HardwareCommandResult ResumeJobs(HardwareJob[] jobs)
        {
            // Every job is resumed even after an earlier one fails. The returned result only
            // gathers their errors.
            var result = new HardwareCommandResult();
            foreach (HardwareJob job in jobs)
                result.Errors.AddRange(job.Resume().Errors);
            return result;
        }

        /// <summary>
        /// Runs one statement at once in a job of its own; the job comes back completed with its stack.
        /// </summary>
        public HardwareCommandResult ExecuteImmediate(string statement, out HardwareJob job)
        {
            string answer;
            HardwareCommandResult result = Execute("job execute-immediate statement: " + Quote(statement), out answer);
            // Unlike ScheduleJob, a job is built whenever an answer came back, even when the
            // result carries errors.
            job = answer == null ? null : ToJob(answer);
            return result;
        }

        public HardwareCommandResult ExecuteServiceCommand(string command)
        {
            // The line is sent exactly as given, with no quoting, and any answer is dropped.
            return Execute(command, out _);
        }

        /// <summary>
        /// The id of the job the scheduler runs, or "Idle".
        /// </summary>
        public HardwareCommandResult GetSchedulerStatus(out string status)
        {
            return Execute("job scheduler-status", out status);
        }

        public HardwareCommandResult GetInitStatus(out string status) { return Execute("config get name: InitStatus", out status); }
        public HardwareCommandResult GetQuickReturnStatus(out string status) { return Execute("config get name: QuickReturnStatus", out status); }
        /// <summary>
        /// The flag is appended as "True" or "False".
        /// </summary>
        public HardwareCommandResult NotifyMaintModeState(bool goingIntoMaintenance) { return Execute("config set name: MaintenanceMode value: " + goingIntoMaintenance, out _); }

        public HardwareCommandResult GetKioskFunctionCheckData(ref IList<IKioskFunctionCheckData> data)
        {
            return Execute("config get name: KioskFunctionCheckData", out _);
        }

        public HardwareCommandResult GetHardwareCorrectionStats(out List<IHardwareCorrectionStatistic> stats)
        {
            stats = null;
            return Execute("config get name: HardwareCorrectionStats", out _);
        }

        public HardwareCommandResult GetHardwareCorrectionStats(HardwareCorrectionStatistic stat, out List<IHardwareCorrectionStatistic> stats)
        {
            stats = null;
            return Execute("config get name: HardwareCorrectionStats value: " + stat, out _);
        }

        internal T GetValue<T>(string name, T fallback)
        {
            string answer;
            // The fallback is used both when the command fails and when it succeeds without a
            // message.
            if (!Execute("config get name: " + name, out answer).Success || answer == null)
                return fallback;
            // For a nullable T the answer is converted to the underlying type.
            // IRHardwareInstalled, for example, converts to DateTime, and that boxed value then
            // unboxes to DateTime?.
            return (T)ConversionHelper.ChangeType(answer, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
        }

        internal HardwareCommandResult Execute(string line, out string answer)
        {
            // The client call blocks for up to the timeout given at construction.
            CommandResult reply = m_client.ExecuteCommand(line);
            var result = new HardwareCommandResult();
            // Each IPC error is copied field by field into the model's Error type, and warnings
            // keep their warning flag.
            result.Errors.AddRange(reply.Errors.Select(e => new Component.Model.Error { Code = e.Code, Description = e.Description, Details = e.Details, IsWarning = e.IsWarning }));
            // Only the first command message becomes the answer. Later messages are dropped, and a
            // reply with none gives null.
            answer = reply.CommandMessages.FirstOrDefault();
            return result;
        }

        internal static string Quote(string value)
        {
            // Wraps the value in double quotes as is.
            return "\"" + value + "\"";
        }

        private HardwareCommandResult Schedule(string program, HardwareJobSchedule schedule, out HardwareJob job, params object[] stack)
        {
            // Jobs scheduled this way never have a label or debugging.
            HardwareCommandResult result = ScheduleJob(program, null, false, schedule, out job);
            foreach (object value in stack)
            {
                // The success check runs before every push, so once the result reports failure the
                // remaining values are not pushed, and a null job from a failed schedule is never
                // touched.
                if (result.Success)
                    result.Errors.AddRange(job.Push(value).Errors);
            }
            return result;
        }

        private static IEnumerable<int> Pairs(List<Location> locations)
        {
            // For example, locations at deck 1 slot 5 and deck 2 slot 7 give 1, 5, 2, 7.
            return locations.SelectMany(l => new[] { l.Deck, l.Slot });
        }

        private HardwareJob ToJob(string json)
        {
            return ToJob(json.ToObject<JobInfo>());
        }

        private HardwareJob ToJob(JobInfo info)
        {
            // Status and priority text are converted here. Priority is parsed ignoring case, with
            // Normal given as the fallback. A missing execution time stays null, and otherwise
            // TimeSpan.Parse reads it, so "00:01:30" gives 90 seconds.
            return new HardwareJob
            {
                Service = this,
                ID = info.ID,
                ProgramName = info.ProgramName,
                Label = info.Label,
                Status = ToStatus(info.Status),
                Priority = Enum<HardwareJobPriority>.ParseIgnoringCase(info.Priority, HardwareJobPriority.Normal),
                StartTime = info.StartTime,
                ExecutionTime = info.ExecutionTime == null ? (TimeSpan?)null : TimeSpan.Parse(info.ExecutionTime)
            };
        }

        /// <summary>
        /// The service reports its execution context status.
        /// </summary>
        private static HardwareJobStatus ToStatus(string status)
        {
            // Any status not listed here, including null, counts as Completed.
            switch (status)
            {
                case "Pending": return HardwareJobStatus.Initial;
                case "Running": return HardwareJobStatus.Running;
                case "Suspended": return HardwareJobStatus.Suspended;
                case "Errored": return HardwareJobStatus.CompletedWithError;
                case "Stopped": return HardwareJobStatus.Cancelled;
                case "Garbage": return HardwareJobStatus.Aborted;
                default: return HardwareJobStatus.Completed;
            }
        }

        /// <summary>
        /// Holds one job record as deserialized from the service's JSON answer. Status, priority
        /// and execution time stay as text until ToJob converts them.
        /// </summary>
        private class JobInfo
        {
            public string ID { get; set; }
            public string ProgramName { get; set; }
            public string Label { get; set; }
            public string Status { get; set; }
            public string Priority { get; set; }
            public DateTime? StartTime { get; set; }
            public string ExecutionTime { get; set; }
        }
    }
}
