/*
 * Wraps a HAL client as one shared service object that schedules hardware jobs, runs immediate and
 * service commands, and turns HAL results and errors into local ErrorList, job and result types.
 * Most job methods follow one path: build a HardwareJobSchedule with a fixed priority, call the
 * HAL client, and copy its errors on failure. On success they hand the job to ConfigureJob, which
 * records it in m_activeJobs, routes its events and status changes to the callback service,
 * connects and resumes it, and returns its ID. Jobs leave the local list on a terminal status, on
 * Trash or Terminate, when CleanActiveJobs finds them gone from the HAL, and all together on
 * Reset. Service is assigned only in Reset (run by Initialize or by setting Url or Timeout), so
 * Reset must run before any call that uses it. CanSwitch reads the local list together with the
 * m_working counter kept by ExecuteImmediate to decide whether the carousel is idle.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using Brarito.Core;
using Brarito.HardwareServices.Proxy.ComponentModel;
using Brarito.HAL.Client;
using Brarito.HAL.Client.Executors;
using Brarito.IPC.Framework;
using Brarito.KioskEngine.ComponentModel;
using Error = Brarito.KioskEngine.ComponentModel.Error;

#endregion

namespace Brarito.HardwareServices.Proxy
{
    /// <summary>
    /// Hardware Services monitors and manages the
    /// Brarito Direct Hardware at the hardware and
    /// D&D software levels. Many options tha nee
    /// to be exercised for hardware management are
    /// exposed here. Use this type to issue hardware
    /// commands, query hardware status information,
    /// and maintain the health of the hardware.
    /// </summary>
    public class HardwareService : IHardwareService
    {
        /// <summary>
        /// Fallback values for the Timeout and Url getters when the machine settings store has no
        /// entry under "Remote Services\Store Services". Reset passes the timeout unchanged to the
        /// HAL client constructor.
        /// </summary>
        internal const int DefaultHardwareServiceTimeout = 600000;
        internal const string DefaultHardwareServiceUrl = "rcp://localhost:7001";

        /// <summary>
        /// Client-side job objects this service has connected to. ConfigureJob adds each one.
        /// Entries leave through RemoveJobFromActiveJobList (on a terminal status, Trash, Terminate
        /// or CleanActiveJobs) or through the Clear in Reset. Changes are made under lock(this),
        /// and RunableReturnJobs queries this list to decide what CanSwitch reports.
        /// </summary>
        private readonly IList<HAL.Client.HardwareJob> m_activeJobs = new List<HAL.Client.HardwareJob>();
        
        /// <summary>
        /// Singleton accessor
        /// </summary>
        public static HardwareService Instance { get { return Singleton<HardwareService>.Instance; } }

        /// <summary>
        /// Private, so outside code reaches the single shared object through Instance. The object
        /// has no HAL client until Reset assigns Service.
        /// </summary>
        private HardwareService()
        {
        }

        /// <summary>
        /// True if we can exchange cartides
        /// </summary>
        /// <returns>True or False</returns>
        public bool CanSwitch()
        {
            // Idle means no return-program job in a runnable state and no ExecuteImmediate work
            // item in flight. The first check is local only. The HAL is asked for its job list
            // only when a runnable return job exists, so stale entries are pruned before the
            // second, deciding check. Example: the list holds one "Return" job in Running whose ID
            // the HAL no longer reports. CleanActiveJobs removes it, the snapshot below is empty,
            // and with m_working at 0 the result is true.
            bool anyRunable;
            lock (this) { anyRunable = this.RunableReturnJobs.Any(); }
            if (anyRunable)
            {
                // Drop local jobs that no longer exist on the machine.
                this.CleanActiveJobs();
            }
            // Copied to a list under the lock, so the Any test and the logging below work on a
            // stable snapshot while other threads may add or remove jobs.
            List<HAL.Client.HardwareJob> jobs;
            lock (this) { jobs = this.RunableReturnJobs.ToList(); }
            // m_working counts ExecuteImmediate work items still queued or running. An immediate
            // command therefore keeps the carousel busy even though it never enters m_activeJobs.
            bool isCaruselIdle = !jobs.Any() && this.m_working == 0;
            if (!isCaruselIdle) { jobs.ForEach(item => { LogHelper.Instance.Log("Return Job {0} in state {1}", item.ID, item.Status.ToString()); }); }
            return isCaruselIdle;
        }
        /// <summary>
        /// The query is deferred: m_activeJobs is enumerated only when the result is enumerated.
        /// Callers that need a consistent view must enumerate it inside lock(this), as CanSwitch
        /// does. The program name match ignores case, so "Return" and "RETURN" both count.
        /// </summary>
        public IQueryable<HAL.Client.HardwareJob> RunableReturnJobs
        {
            get
            {
                return this.m_activeJobs.AsQueryable().Where(x => IsRunable(x.Status) && string.Compare(x.ProgramName, "return", true) == 0);
            }
        }

        /// <summary>
        /// A job counts as runnable while it is Initial, Running or Suspended. A suspended job can
        /// still be resumed, so it keeps blocking CanSwitch. Every other status, including the four
        /// terminal ones tested by IsComplete, is excluded.
        /// </summary>
        public bool IsRunable(HardwareJobStatus status)
        {
            return status == HardwareJobStatus.Initial || status == HardwareJobStatus.Running || status == HardwareJobStatus.Suspended;
        }

        /// <summary>
        /// True is the job is no longer running.
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool IsComplete(string status)
        {
            // Enum.Parse here is case-sensitive and throws ArgumentException for text that names
            // no HardwareJobStatus member. Callers must pass the exact member name, such as the
            // Status strings that GetHardwareJobs produces with ToString.
            return IsComplete((HardwareJobStatus)Enum.Parse(typeof(HardwareJobStatus), status));
        }

        /// <summary>
        /// Cancelled, Aborted, Completed and CompletedWithError are terminal. The StatusChanged
        /// handler in ConfigureJob uses the same four to disconnect a job and drop it from the
        /// local list.
        /// </summary>
        public bool IsComplete(HardwareJobStatus status)
        {
            switch (status)
            {
                case HardwareJobStatus.Cancelled:
                case HardwareJobStatus.Aborted:
                case HardwareJobStatus.Completed:
                case HardwareJobStatus.CompletedWithError:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Brings the local list in line with the HAL's: any local job whose ID the HAL no longer
        /// reports is removed. If the query returns errors or no collection, nothing is removed.
        /// When the HAL reports no jobs at all, GetHardwareJobs hands back an empty collection and
        /// every local job is removed.
        /// </summary>
        public void CleanActiveJobs()
        {
            ReadOnlyCollection<IHardwareJob> currentJobs;
            ErrorList errorList = this.GetHardwareJobs(out currentJobs);
            if (errorList != null && errorList.Any() || currentJobs == null) { return; }
            // Iterates a copy because RemoveJobFromActiveJobList changes m_activeJobs, and
            // changing a List while enumerating it throws InvalidOperationException.
            foreach (HAL.Client.HardwareJob job in this.m_activeJobs.ToList())
            {
                if (!currentJobs.Any(x => job.ID == x.ID)) { RemoveJobFromActiveJobList(job.ID); } 
            }
        }

        /// <summary>
        /// Removes the first entry with a matching ID and logs its program name, label and status.
        /// An unknown ID does nothing, so repeated calls for the same job are harmless.
        /// </summary>
        public void RemoveJobFromActiveJobList(string jobId)
        {
            // The lock on this also covers Clear in Reset and Add in ConfigureJob.
            lock (this)
            {
                HAL.Client.HardwareJob deadJob = this.m_activeJobs.FirstOrDefault(x => x.ID == jobId);
                if (deadJob != null)
                {
                    LogHelper.Instance.Log("Removing From Active Job List JobId: " + jobId + " - ProgramName: " + deadJob.ProgramName + " - Label: " + deadJob.Label + " - Status: " +  deadJob.Status.ToString());
                    this.m_activeJobs.Remove(deadJob);
                }
            }
        }

        /// <summary>
        /// Number of ExecuteImmediate work items queued but not yet finished. It is changed only
        /// through Interlocked and is read by CanSwitch.
        /// </summary>
        private int m_working = 0;

        /// <summary>
        /// Resets the hardware service with the noted configuration
        /// </summary>
        public void Reset()
        {
            // Publishes two version macros, builds a new HAL client from the current Url and
            // Timeout, then disconnects and forgets every job known locally. HALServiceVersion is
            // the Product Version value under the HAL registry key. Registry.GetValue returns the
            // assembly version instead when that value is absent, and null when the key itself
            // does not exist.
            LogHelper.Instance.Log("Reset hardware service:");
            var halVersion = Core.AssemblyInfoHelper.GetVersion(typeof(Brarito.HAL.Client.HardwareService).Assembly);            
            var macroService = ServiceLocator.Instance.GetService<IMacroService>();
            macroService["HALVersion"] = halVersion;
            //get the latest HAL related registry key version
            macroService["HALServiceVersion"] = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Brarito\HAL", "Product Version", halVersion);

            // Service is replaced before the old jobs are disconnected. Those job objects were
            // returned by the earlier client, and each is disconnected through its own Disconnect
            // call rather than through the new Service.
            this.Service = new Brarito.HAL.Client.HardwareService(IPCProtocol.Parse(this.Url), this.Timeout);
            try
            {
                // An exception from any Disconnect jumps to the catch and skips the Clear below.
                // The remaining entries then stay in m_activeJobs until they are removed
                // elsewhere. The exception is only logged.
                foreach (HAL.Client.HardwareJob j in this.m_activeJobs)
                {
                    LogHelper.Instance.Log("...Disconnect job '{0}'.", j.ID);
                    j.Disconnect();
                }
                LogHelper.Instance.Log("...Clear local job list.");
                lock (this) { this.m_activeJobs.Clear(); }
            }
            catch (System.Exception e)
            {
                LogHelper.Instance.Log("An unhandled exception was raised in HardwareService.Reset.", e);
            }
        }

        internal HAL.Client.HardwareService Service { get; set; }

        /// <summary>
        /// Registers this object as IHardwareService and a new HardwareState as IHardwareState,
        /// then calls Reset to create the client. The returned list is always empty because nothing
        /// is added to it. Exceptions caught in Reset are logged, not reported here.
        /// </summary>
        public ErrorList Initialize()
        {
            LogHelper.Instance.Log("Initialize Hardware Service, URL: {0}", this.Url);

            var errors = new ErrorList();
            ServiceLocator.Instance.AddService(typeof(IHardwareService), HardwareService.Instance);
            ServiceLocator.Instance.AddService(typeof(IHardwareState), new HardwareState());
            this.Reset();
            return errors;
        }

        public ErrorList Init(out string jobId, HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler)
        {
            // A HAL init job at High priority. As in most job methods below, a failed HAL call
            // copies its errors and leaves jobId null. A successful call passes the job to
            // ConfigureJob, which may add Connect or Resume errors while still setting jobId.
            jobId = null;
            var errors = new ErrorList();
            HAL.Client.HardwareJob j;
            HardwareCommandResult result = this.Service.Init(new HardwareJobSchedule { Priority = HardwareJobPriority.High }, out j);
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            else { jobId = this.ConfigureJob(j, eventHandler, statusChangeHandler, errors); }
            return errors;
        }

        /// <summary>
        /// Schedules a named script. When allowMultiple is false, it first looks for an existing
        /// job with the same script and label (both compared ignoring case) that is Running,
        /// Suspended or Initial. If one is found, that job is fetched by ID and configured with the
        /// new handlers. In that case stackValues, priority and start time are not used. Example:
        /// scriptName "sync" and label "nightly" with a "Sync"/"Nightly" job Suspended on the
        /// machine returns that job's ID and schedules nothing new.
        /// </summary>
        public ErrorList ScheduleJob(string scriptName, string label, bool enableDebugging, string priority, string startTimeString, ReadOnlyCollection<object> stackValues,
            HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, bool allowMultiple, out string jobId)
        {
            jobId = null;
            var errors = new ErrorList();
            HAL.Client.HardwareJob job;

            IHardwareJob hardwareJob = null;
            if (!allowMultiple)
            {
                ReadOnlyCollection<IHardwareJob> currentJobs;
                ErrorList error = this.GetHardwareJobs(out currentJobs);
                // If the HAL's job list cannot be read, the call ends with those errors, so
                // nothing is scheduled while a duplicate cannot be ruled out.
                if (error.ContainsError()) { errors.AddRange(error); return errors; }
                hardwareJob = currentJobs.ToList().Find(item => (string.Compare(scriptName, item.ProgramName, true) == 0 && string.Compare(label, item.Label, true) == 0
                    && (string.Compare(HardwareJobStatus.Running.ToString(), item.Status, true) == 0 || string.Compare(HardwareJobStatus.Suspended.ToString(), item.Status, true) == 0
                    || string.Compare(HardwareJobStatus.Initial.ToString(), item.Status, true) == 0)));
            }
            if (hardwareJob == null)
            {
                DateTime? startDateTime = null;
                // A null, empty or unparseable start time leaves startDateTime null, so the
                // schedule carries no StartTime. The text is parsed by DateTime.TryParse with the
                // current culture.
                DateTime dt; if (DateTime.TryParse(startTimeString, out dt)) { startDateTime = dt; }
                // The priority text is parsed ignoring case, with BelowNormal supplied as the
                // fallback.
                HardwareCommandResult result = this.Service.ScheduleJob(scriptName, label, enableDebugging,
                    new HardwareJobSchedule { StartTime = startDateTime, Priority = Enum<HardwareJobPriority>.ParseIgnoringCase(priority, HardwareJobPriority.BelowNormal) }, out job);
                if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
                else
                {
                    // Values are pushed in collection order, so the last one ends on top of the
                    // job's stack. All of them are on the stack before ConfigureJob calls Connect
                    // and Resume.
                    foreach (object o in stackValues) { job.Push(o); }
                    jobId = this.ConfigureJob(job, eventHandler, statusChangeHandler, errors);
                }
            }
            else
            {
                HardwareCommandResult result = this.Service.GetJob(hardwareJob.ID, out job);
                if (result.Success)
                {
                    jobId = this.ConfigureJob(job, eventHandler, statusChangeHandler, errors);
                }
                else
                {
                    result.Errors.AddToLocalErrorList(errors);
                }
            }

            return errors;
        }

        /// <summary>
        /// Queues a vend job for machine execution
        /// </summary>
        /// <returns>Errors raised while scheduling the job</returns>
        public ErrorList Vend(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler,
            string[] barcodes,
            int? prepositionedDeck, int? prepositionedSlot,
            out string jobId)
        {
            // Two paths. With neither deck nor slot given, the HAL's barcode vend is used. With
            // either one given, the "vend" script is scheduled instead, but its arguments are
            // pushed only when both are given. With just one given, the script job is configured
            // with nothing pushed.
            jobId = null;
            ErrorList errors = new ErrorList();
            HAL.Client.HardwareJob job;

            HardwareCommandResult result;

            if (!prepositionedDeck.HasValue && !prepositionedSlot.HasValue)
            {
                result = Service.Vend(barcodes, new HardwareJobSchedule { Priority = HardwareJobPriority.High }, out job);
            }
            else
            {
                result = Service.ScheduleJob("vend", null, false, new HardwareJobSchedule { Priority = HardwareJobPriority.High }, out job);
                if (result.Success && prepositionedSlot.HasValue && prepositionedDeck.HasValue)
                {
                    // Example: barcodes {"A","B"}, deck 3 and slot 5 push the array, 5, 3, 2 and
                    // finally "PREPOSITION-PICKER". Read from the top, the stack is then the
                    // marker, the count, the deck, the slot and the array.
                    job.Push(barcodes);
                    job.Push(prepositionedSlot.Value);
                    job.Push(prepositionedDeck.Value);
                    job.Push(barcodes.Length);
                    job.Push("PREPOSITION-PICKER");
                }
            }

            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            else { jobId = this.ConfigureJob(job, eventHandler, statusChangeHandler, errors); }
            return errors;
        }

        public ErrorList PreposVend(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, string[] barcodes, out string jobId)
        {
            // Hands the barcodes unchanged to the HAL's preposition vend at High priority, with
            // the same error and job handling as Init.
            jobId = null;
            var errors = new ErrorList();
            HAL.Client.HardwareJob job;
            HardwareCommandResult result = this.Service.PreposVend(new HardwareJobSchedule { Priority = HardwareJobPriority.High }, barcodes, out job);
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            else { jobId = this.ConfigureJob(job, eventHandler, statusChangeHandler, errors); }
            return errors;
        }

        /// <summary>
        /// Queue a check picker job
        /// </summary>
        /// <param name="eventHandler"></param>
        /// <param name="statusChangeHandler"></param>
        /// <param name="jobId"></param>
        /// <returns></returns>
        public ErrorList CheckPicker(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId)
        {
            // High priority. Errors and the job ID are handled as in Init.
            jobId = null;
            var errors = new ErrorList();
            HAL.Client.HardwareJob job;
            HardwareCommandResult result = this.Service.CheckPicker(new HardwareJobSchedule { Priority = HardwareJobPriority.High }, out job);
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            else { jobId = this.ConfigureJob(job, eventHandler, statusChangeHandler, errors); }
            return errors;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="eventHandler"></param>
        /// <param name="statusChangeHandler"></param>
        /// <param name="locations"></param>
        /// <param name="jobId"></param>
        /// <returns></returns>
        public ErrorList VendLocations(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, IList<int> locations, out string jobId)
        {
            // Turns a flat list of alternating deck and slot values into Location pairs. Values at
            // odd positions (counting from 1) set Deck; values at even positions set Slot and
            // close the pair. Example: {3, 5, 7, 9} gives (3,5) and (7,9). With an odd count such
            // as {3, 5, 7}, the last deck stays in tempLocation and is never added, so only (3,5)
            // is sent. An empty list sends no locations. The vend runs at AboveNormal priority.
            jobId = null;
            var cnt = 1;
            var tempLocation = new Location();
            var errorLocations = new List<Location>();

            //transfer Locations to a list of Locations for the HAL
            foreach (var val in locations)
            {
                if (cnt % 2 == 0)
                {
                    tempLocation.Slot = val;
                    errorLocations.Add(tempLocation);
                    tempLocation = new Location();
                }
                else
                {
                    tempLocation.Deck = val;
                }
                cnt++;
            }

            var errors = new ErrorList();
            HAL.Client.HardwareJob job;
            HardwareCommandResult result = this.Service.Vend(errorLocations, new HardwareJobSchedule { Priority = HardwareJobPriority.AboveNormal }, out job);
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            else { jobId = this.ConfigureJob(job, eventHandler, statusChangeHandler, errors); }
            return errors;
        }


        /// <summary>
        /// 
        /// </summary>
        /// <param name="eventHandler"></param>
        /// <param name="statusChangeHandler"></param>
        /// <param name="locations"></param>
        /// <param name="jobId"></param>
        /// <returns></returns>
        public ErrorList ResetLocations(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, IList<int> locations, out string jobId)
        {
            // Uses the same deck/slot pairing as VendLocations, so a trailing unpaired deck is
            // dropped in the same way. The pairs go to the HAL's location reset at High priority.
            jobId = null;
            var cnt = 1;
            var tempLocation = new Location();
            var errorLocations = new List<Location>();

            //transfer locations to a list of Locations for the HAL
            foreach (var val in locations)
            {
                if (cnt % 2 == 0)
                {
                    tempLocation.Slot = val;
                    errorLocations.Add(tempLocation);
                    tempLocation = new Location();
                }
                else
                {
                    tempLocation.Deck = val;
                }
                cnt++;
            }

            var errors = new ErrorList();
            HAL.Client.HardwareJob job;
            HardwareCommandResult result = this.Service.ResetLocations(errorLocations, new HardwareJobSchedule { Priority = HardwareJobPriority.High }, out job);
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            else { jobId = this.ConfigureJob(job, eventHandler, statusChangeHandler, errors); }
            return errors;
        }

        /// <summary>
        /// Queues a vend job for machine execution
        /// </summary>
        /// <returns>Errors raised while scheduling the job</returns>
        public ErrorList VendUnknown(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler,
            int deck, int slot, out string jobId)
        {
            // One deck and slot passed straight to the HAL at AboveNormal priority. No range
            // checks are made here.
            jobId = null;
            var errors = new ErrorList();
            HAL.Client.HardwareJob job;
            HardwareCommandResult result = this.Service.VendUnknown(deck, slot, new HardwareJobSchedule { Priority = HardwareJobPriority.AboveNormal }, out job);
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            else { jobId = this.ConfigureJob(job, eventHandler, statusChangeHandler, errors); }
            return errors;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="eventHandler"></param>
        /// <param name="statusChangeHandler"></param>
        /// <param name="jobId"></param>
        /// <returns></returns>
        public ErrorList Return(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId)
        {
            // High priority, with the same handling as Init.
            jobId = null;
            var errors = new ErrorList();
            HAL.Client.HardwareJob job;
            HardwareCommandResult result = this.Service.Return(new HardwareJobSchedule { Priority = HardwareJobPriority.High }, out job);
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            else { jobId = this.ConfigureJob(job, eventHandler, statusChangeHandler, errors); }
            return errors;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="eventHandler"></param>
        /// <param name="statusChangeHandler"></param>
        /// <param name="returnTime"></param>
        /// <param name="jobId"></param>
        /// <returns></returns>
        public ErrorList ReturnUnknown(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, string returnTime, out string jobId)
        {
            // returnTime is passed to the HAL as text and is not parsed here.
            jobId = null;
            var errors = new ErrorList();
            HAL.Client.HardwareJob job;
            HardwareCommandResult result = this.Service.ReturnUnknown(new HardwareJobSchedule { Priority = HardwareJobPriority.High }, returnTime, out job);
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            else { jobId = this.ConfigureJob(job, eventHandler, statusChangeHandler, errors); }
            return errors;
        }

        /// <summary>
        /// Hard sync over a deck range combined with a slot range, built as SyncRange(startDeck,
        /// endDeck, SlotRange(startSlot, endSlot)), at Lowest priority. The label is set before
        /// ConfigureJob connects and resumes the job.
        /// </summary>
        public ErrorList Sync(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, string label,
            DateTime? startTime, int startDeck, int startSlot, int endDeck, int endSlot, out string jobId)
        {
            jobId = null;
            var errors = new ErrorList();
            HAL.Client.HardwareJob job;
            HardwareCommandResult result = this.Service.HardSync(
                new SyncRange(startDeck, endDeck, new SlotRange(startSlot, endSlot)), new HardwareJobSchedule { Priority = HardwareJobPriority.Lowest, StartTime = startTime }, out job);
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            else
            {
                job.SetLabel(label);
                jobId = this.ConfigureJob(job, eventHandler, statusChangeHandler, errors);
            }
            return errors;
        }

        /// <summary>
        /// Pushes every location value in list order, then the pair count, so the count is on top.
        /// Only an empty list is rejected with H004; a single value passes, pushing that value and
        /// a count of 0. Example: {3, 5, 7, 9} pushes 3, 5, 7, 9 and then 2. {3, 5, 7} pushes three
        /// values and then 1, because integer division truncates.
        /// </summary>
        public ErrorList SyncLocations(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, string label,
            DateTime? startTime, IList<int> locations, out string jobId)
        {
            jobId = null;
            var errors = new ErrorList();

            if (locations.Count == 0)
            {
                errors.Add(Error.NewError("H004", "SyncUnknowns requires at least two values in the locations list."
                    , "Correct the values provided so that at least one deck and one slot value are provided."));
                return errors;
            }

            HAL.Client.HardwareJob job;
            HardwareCommandResult result = this.Service.ScheduleJob("sync-locations", null, false, new HardwareJobSchedule { Priority = HardwareJobPriority.Lowest, StartTime = startTime }, out job);
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            else
            {
                //add stack items in reverse order
                foreach (var val in locations) { job.Push(val); }
                //tell the script the number of deck and slot pairs
                job.Push(locations.Count / 2);
                // The label is applied before ConfigureJob, so it is already set when the job is
                // connected and resumed.
                job.SetLabel(label);
                jobId = this.ConfigureJob(job, eventHandler, statusChangeHandler, errors);
            }
            return errors;
        }

        /// <summary>
        /// High priority, with the same handling as Init.
        /// </summary>
        public ErrorList GetMachineInfo(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId)
        {
            jobId = null;
            var errors = new ErrorList();
            HAL.Client.HardwareJob job;
            HardwareCommandResult result = this.Service.GetMachineInfo(new HardwareJobSchedule { Priority = HardwareJobPriority.High }, out job);
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            else { jobId = this.ConfigureJob(job, eventHandler, statusChangeHandler, errors); }
            return errors;
        }

        /// <summary>
        /// This is the only job method here that uses Highest priority. Error handling matches the
        /// other job methods.
        /// </summary>
        public ErrorList GetHardwareStatus(DateTime? startTime, HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId)
        {
            jobId = null;
            var errors = new ErrorList();
            HAL.Client.HardwareJob job;
            HardwareCommandResult result = this.Service.GetHardwareStatus(
                new HardwareJobSchedule { Priority = HardwareJobPriority.Highest }, out job);
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            else { jobId = this.ConfigureJob(job, eventHandler, statusChangeHandler, errors); }
            return errors;
        }

        public ErrorList SoftSync(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId)
        {
            // Convenience overload with no start time and no label.
            return this.SoftSync(eventHandler, statusChangeHandler, null, null, out jobId);
        }

        public ErrorList SoftSync(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, DateTime? startTime, string label, out string jobId)
        {
            jobId = null;
            var errors = new ErrorList();
            HAL.Client.HardwareJob job;
            HardwareCommandResult result = this.Service.SoftSync(
                new HardwareJobSchedule { Priority = HardwareJobPriority.High, StartTime = startTime }, out job);
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            else
            {
                jobId = this.ConfigureJob(job, eventHandler, statusChangeHandler, errors);
                // The label is set only when it is non-empty, and only after ConfigureJob has
                // connected and resumed the job. A null or empty label leaves the label the HAL
                // assigned.
                if (!string.IsNullOrEmpty(label)) { job.SetLabel(label); }
            }
            return errors;
        }

        public ErrorList QlmUnload(string label, DateTime? startTime, HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId)
        {
            jobId = null;
            var errors = new ErrorList();
            HAL.Client.HardwareJob job;
            HardwareCommandResult result = this.Service.QlmUnload(
                new HardwareJobSchedule { StartTime = startTime, Priority = HardwareJobPriority.BelowNormal }, out job);
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            else
            {
                // Unlike SoftSync, the label is set after configuration even when it is null or
                // empty.
                jobId = this.ConfigureJob(job, eventHandler, statusChangeHandler, errors);
                job.SetLabel(label);
            }
            return errors;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="label"></param>
        /// <param name="startTime"></param>
        /// <param name="ids"></param>
        /// <param name="eventHandler"></param>
        /// <param name="statusChangeHandler"></param>
        /// <param name="jobId"></param>
        /// <returns></returns>
        public ErrorList QlmThin(string label, DateTime? startTime, string[] ids,
            HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId)
        {
            // An empty id array is rejected with H004 before the HAL is contacted. Otherwise the
            // thin runs at Low priority, and the label is set after ConfigureJob.
            jobId = null;
            var errors = new ErrorList();

            if (ids.Length == 0)
            {
                errors.Add(Error.NewError("H004", "Thin requires at least one barcode in the list."
                    , "Correct the values provided so that at least one barcode is provided."));
                return errors;
            }

            HAL.Client.HardwareJob job;
            HardwareCommandResult result = this.Service.Thin(ids, new HardwareJobSchedule { StartTime = startTime, Priority = HardwareJobPriority.Low }, out job);
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            else
            {
                jobId = this.ConfigureJob(job, eventHandler, statusChangeHandler, errors);
                job.SetLabel(label);
            }
            return errors;
        }

        public ErrorList VmzThin(string label, DateTime? startTime, string[] barcodesToBin, string[] rebalances, string[] redeployments,
            string[] barcodesToVmz, HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId)
        {
            jobId = null;
            var errors = new ErrorList();

            // Rejected only when all four arrays are empty; one non-empty array is enough. A null
            // array would throw when its Length is read.
            if (barcodesToBin.Length == 0 && rebalances.Length == 0 && redeployments.Length == 0 && barcodesToVmz.Length == 0)
            {
                errors.Add(Error.NewError("H004", "Thin requires at least one barcode in the list."
                    , "Correct the values provided so that at least one barcode is provided."));
                return errors;
            }

            HAL.Client.HardwareJob job;
            HardwareCommandResult result = this.Service.ThinVMZ(barcodesToBin, rebalances, redeployments, barcodesToVmz, new HardwareJobSchedule { StartTime = startTime, Priority = HardwareJobPriority.Low }, out job);
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            else
            {
                jobId = this.ConfigureJob(job, eventHandler, statusChangeHandler, errors);
                job.SetLabel(label);
            }
            return errors;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="label"></param>
        /// <param name="startTime"></param>
        /// <param name="ids"></param>
        /// <param name="eventHandler"></param>
        /// <param name="statusChangeHandler"></param>
        /// <param name="jobId"></param>
        /// <returns></returns>
        public ErrorList QlmUnloadAndThin(string label, DateTime? startTime, string[] ids,
            HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId)
        {
            // Same empty-array check and H004 error as QlmThin. The combined unload-and-thin job
            // runs at Low priority, and the label is set after configuration.
            jobId = null;
            var errors = new ErrorList();

            if (ids.Length == 0)
            {
                errors.Add(Error.NewError("H004", "Thin requires at least one barcode in the list."
                    , "Correct the values provided so that at least one barcode is provided."));
                return errors;
            }

            HAL.Client.HardwareJob job;
            HardwareCommandResult result = this.Service.QlmUnloadAndThin(ids, new HardwareJobSchedule { StartTime = startTime, Priority = HardwareJobPriority.Low }, out job);
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            else
            {                
                jobId = this.ConfigureJob(job, eventHandler, statusChangeHandler, errors);
                job.SetLabel(label);
            }
            return errors;
        }

        /// <summary>
        /// This and the following query jobs run at High priority and return only the job ID and
        /// any errors, with the same handling as Init.
        /// </summary>
        public ErrorList GetBarcodesInBin(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId)
        {
            jobId = null;
            var errors = new ErrorList();
            HAL.Client.HardwareJob job;
            HardwareCommandResult result = this.Service.GetBarcodesInBin(new HardwareJobSchedule { Priority = HardwareJobPriority.High }, out job);
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            else { jobId = this.ConfigureJob(job, eventHandler, statusChangeHandler, errors); }
            return errors;
        }

        public ErrorList GetInventoryStats(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId)
        {
            jobId = null;
            var errors = new ErrorList();
            HAL.Client.HardwareJob job;
            HardwareCommandResult result = this.Service.GetInventoryStats(new HardwareJobSchedule { Priority = HardwareJobPriority.High }, out job);
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            else { jobId = this.ConfigureJob(job, eventHandler, statusChangeHandler, errors); }
            return errors;
        }

        public ErrorList VMZRemovedThins(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId)
        {
            jobId = null;
            var errors = new ErrorList();
            HAL.Client.HardwareJob job;
            HardwareCommandResult result = this.Service.VMZRemovedThins(new HardwareJobSchedule { Priority = HardwareJobPriority.High }, out job);
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            else { jobId = this.ConfigureJob(job, eventHandler, statusChangeHandler, errors); }
            return errors;
        }

        public ErrorList GetNonThinsInVMZ(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId)
        {
            jobId = null;
            var errors = new ErrorList();
            HAL.Client.HardwareJob job;
            HardwareCommandResult result = this.Service.GetNonThinsInVMZ(new HardwareJobSchedule { Priority = HardwareJobPriority.High }, out job);
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            else { jobId = this.ConfigureJob(job, eventHandler, statusChangeHandler, errors); }
            return errors;
        }

        public ErrorList VMZMerchSummary(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId)
        {
            jobId = null;
            var errors = new ErrorList();
            HAL.Client.HardwareJob job;
            HardwareCommandResult result = this.Service.VMZMerchSummary(new HardwareJobSchedule { Priority = HardwareJobPriority.High }, out job);
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            else { jobId = this.ConfigureJob(job, eventHandler, statusChangeHandler, errors); }
            return errors;
        }

        public ErrorList FileMarkerDisk(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, int markerDeck, int markerSlot, out string jobId)
        {
            jobId = null;
            var errors = new ErrorList();
            HAL.Client.HardwareJob job;
            HardwareCommandResult result = this.Service.FileMarkerDisk(markerDeck, markerSlot, new HardwareJobSchedule { Priority = HardwareJobPriority.High }, out job);
            // Success is logged before the errors are copied, so the log shows the HAL outcome
            // even when ConfigureJob is not reached.
            LogHelper.Instance.Log($"HardwareService.FileMarkerDisc result.Success| {result.Success}");
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            else { jobId = this.ConfigureJob(job, eventHandler, statusChangeHandler, errors); }
            return errors;
        }

        public ErrorList ClearMerchStatus(string[] ids, HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId)
        {
            jobId = null;
            var errors = new ErrorList();
            HAL.Client.HardwareJob job;
            HardwareCommandResult result = this.Service.ClearMerchStatus(ids, new HardwareJobSchedule { Priority = HardwareJobPriority.High }, out job);
            LogHelper.Instance.Log($"HardwareService.ClearMerchStatus result.Success| {result.Success}");
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            else { jobId = this.ConfigureJob(job, eventHandler, statusChangeHandler, errors); }
            return errors;
        }

        public ErrorList GetBarcodeVMZPosition(string[] ids, HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId)
        {
            jobId = null;
            var errors = new ErrorList();
            HAL.Client.HardwareJob job;
            HardwareCommandResult result = this.Service.GetBarcodeVMZPosition(ids, new HardwareJobSchedule { Priority = HardwareJobPriority.High }, out job);
            LogHelper.Instance.Log($"HardwareService.GetBarcodeVMZPosition result.Success| {result.Success}");
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            else { jobId = this.ConfigureJob(job, eventHandler, statusChangeHandler, errors); }
            return errors;
        }

        /// <summary>
        /// Synchronous, unlike the job methods. The HAL fills hardwareData through the ref
        /// argument, and each item is wrapped in a KioskFunctionCheckDataConverter. On failure, or
        /// when the HAL leaves the list null, data stays null. An empty HAL list gives an empty
        /// result list.
        /// </summary>
        public ErrorList GetKioskFunctionCheckData(out IList<IKioskFunctionCheckData> data)
        {
            data = null;
            var errors = new ErrorList();
            IList<HAL.Component.Model.IKioskFunctionCheckData> hardwareData = null;
            HardwareCommandResult result = this.Service.GetKioskFunctionCheckData(ref hardwareData);
            LogHelper.Instance.Log($"HardwareService.GetKioskFunctionCheckData result.Success| {result.Success}");
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            else if (hardwareData != null)
            {
                var convertedData = new List<IKioskFunctionCheckData>();
                hardwareData.ForEach(x => {
                    convertedData.Add(new KioskFunctionCheckDataConverter(x));
                });
                data = convertedData;
            }
            return errors;
        }

        public ErrorList Compile(string path, string name)
        {
            var errors = new ErrorList();
            // Builds a PROGRAM compile service command with the path inside @'…', the name inside
            // quotes, and requires-client-connection false. It runs at once through the client's
            // ExecuteServiceCommand and is not scheduled as a job or tracked locally.
            var result = this.Service.ExecuteServiceCommand(string.Format("PROGRAM compile path: @'{0}' name: '{1}' requires-client-connection: false", path, name));
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            return errors;
        }

        /// <summary>
        /// Once the job is fetched, it is removed from the local list whether or not Trash
        /// succeeds, so it no longer counts toward CanSwitch. If GetJob fails, the list is left as
        /// it is.
        /// </summary>
        public ErrorList Trash(string jobId)
        {
            var errors = new ErrorList();
            HAL.Client.HardwareJob job;
            HardwareCommandResult result = this.Service.GetJob(jobId, out job);
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            else
            {
                result = job.Trash();
                RemoveJobFromActiveJobList(jobId);
                if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            }
            return errors;
        }

        /// <summary>
        /// Resume processing the job
        /// </summary>
        /// <param name="jobId"></param>
        /// <returns></returns>
        public ErrorList Resume(string jobId)
        {
            // Resume and Suspend leave the local list unchanged. A suspended job stays in the list
            // and still counts as runnable.
            var errors = new ErrorList();
            HAL.Client.HardwareJob job;
            HardwareCommandResult result = this.Service.GetJob(jobId, out job);
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            else
            {
                result = job.Resume();
                if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            }
            return errors;
        }

        /// <summary>
        /// Suspend processing the job
        /// </summary>
        /// <param name="jobId"></param>
        /// <returns></returns>
        public ErrorList Suspend(string jobId)
        {
            var errors = new ErrorList();
            HAL.Client.HardwareJob job;
            HardwareCommandResult result = this.Service.GetJob(jobId, out job);
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            else
            {
                result = job.Suspend();
                if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            }
            return errors;
        }

        /// <summary>
        /// Terminate processing the job
        /// </summary>
        /// <param name="jobId"></param>
        /// <returns></returns>
        public ErrorList Terminate(string jobId)
        {
            // Same order as Trash: the job is removed locally after the terminate call, whatever
            // that call returned.
            var errors = new ErrorList();
            HAL.Client.HardwareJob job;
            HardwareCommandResult result = this.Service.GetJob(jobId, out job);
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            else
            {
                result = job.Terminate();
                RemoveJobFromActiveJobList(jobId);
                if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            }
            return errors;
        }
        
        /// <summary>
        /// Resume all suspended jobs
        /// </summary>
        /// <returns></returns>
        public ErrorList ResumeAll()
        {
            // Resumes every suspended job on the HAL side. The local list and
            // SuspendedMaintenanceModeJobs are not changed.
            var errors = new ErrorList();
            HardwareCommandResult result = this.Service.ResumeAll();
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            return errors;
        }

        /// <summary>
        /// Suspend all active jobs
        /// </summary>
        /// <returns></returns>
        public ErrorList SuspendAll()
        {
            var errors = new ErrorList();
            HardwareCommandResult result = this.Service.SuspendAll();
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            return errors;
        }

        /// <summary>
        /// Returns data resulting from a running script
        /// </summary>
        /// <param name="jobId"></param>
        /// <param name="hardwareResults"></param>
        /// <returns></returns>
        public ErrorList GetProgramResults(string jobId, out ReadOnlyCollection<IHardwareResult> hardwareResults)
        {
            // Starts with an empty read-only collection, so callers get an empty collection rather
            // than null when either HAL call fails. Each ProgramResult is flattened into a
            // HardwareResult, using text placeholders where items are missing.
            hardwareResults = new List<IHardwareResult>().AsReadOnly();
            var errors = new ErrorList();
            HAL.Client.HardwareJob job;
            HardwareCommandResult result = this.Service.GetJob(jobId, out job);
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            else
            {
                ProgramResult[] programResults;
                result = job.GetResults(out programResults);
                if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
                else
                {
                    var rawResults = new List<IHardwareResult>();
                    foreach (ProgramResult programResult in programResults)
                    {
                        // Item precedence: the barcode, or "UNKNOWN" when ItemID or its Barcode is
                        // null. The checks below then override in order: IsEmpty gives "EMPTY",
                        // otherwise IsUnknown gives "UNKNOWN", otherwise a RawResult of exactly
                        // "UNDEFINED" gives "UNDEFINED". Example: an ItemID with barcode "X" that
                        // reports IsEmpty becomes "EMPTY".
                        var item = programResult.ItemID != null && programResult.ItemID.Barcode != null ? programResult.ItemID.Barcode : "UNKNOWN";

                        if (programResult.ItemID != null && programResult.ItemID.IsEmpty())
                        {
                            item = "EMPTY";
                        }
                        else if (programResult.ItemID != null && programResult.ItemID.IsUnknown())
                        {
                            item = "UNKNOWN";
                        }
                        else if (programResult.ItemID != null && programResult.ItemID.RawResult == "UNDEFINED")
                        {
                            item = "UNDEFINED";
                        }

                        // A missing PreviousItem gives "NONE". Otherwise its barcode is used,
                        // which may be null, unless IsEmpty or IsUnknown replaces it with "EMPTY"
                        // or "UNKNOWN".
                        var previousItem = programResult.PreviousItem != null ? programResult.PreviousItem.Barcode : "NONE";

                        if (programResult.PreviousItem != null && programResult.PreviousItem.IsEmpty())
                        {
                            previousItem = "EMPTY";
                        }
                        else if (programResult.PreviousItem != null && programResult.PreviousItem.IsUnknown())
                        {
                            previousItem = "UNKNOWN";
                        }

                        // MetaData is null when there is no ItemID, and ReturnTime becomes "NONE"
                        // when absent. ID and Timestamp use their default ToString forms.
                        rawResults.Add(new HardwareResult
                        {
                            ID = programResult.ID.ToString(),
                            ItemID = item,
                            Message = programResult.Message,
                            Code = programResult.Code,
                            Deck = programResult.Deck,
                            Slot = programResult.Slot,
                            MetaData = programResult.ItemID != null ? programResult.ItemID.Metadata : null,
                            Timestamp = programResult.TimeStamp.ToString(),
                            PreviousItem = previousItem,
                            ReturnTime = programResult.ReturnTime != null ? programResult.ReturnTime.ToString() : "NONE",
                            MessageData = programResult.MessageData
                        });
                    }
                    hardwareResults = rawResults.AsReadOnly();
                }
            }
            return errors;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="jobId"></param>
        /// <param name="errors"></param>
        /// <returns></returns>
        public ErrorList GetJobErrors(string jobId, out ErrorList errors)
        {
            // Returns two lists. The returned list holds failures in fetching the job or its
            // errors; the out list holds the errors the job itself recorded. Example: the job is
            // fetched and reports two errors, so the returned list is empty and the out list has
            // two entries. Callers must check both.
            var internalError = new ErrorList();
            errors = new ErrorList();
            HAL.Client.HardwareJob job;
            HardwareCommandResult result = this.Service.GetJob(jobId, out job);
            if (!result.Success)
            {
                result.Errors.AddToLocalErrorList(internalError);
            }
            else
            {
                HAL.Component.Model.ErrorList jobErrors;
                result = job.GetErrors(out jobErrors);
                if (!result.Success)
                {
                    result.Errors.AddToLocalErrorList(internalError);
                }
                else
                {
                    jobErrors.AddToLocalErrorList(errors);
                }
            }
            return internalError;
        }


        /// <summary>
        /// 
        /// </summary>
        /// <param name="command"></param>
        /// <param name="eventHandler"></param>
        /// <param name="clearStack"></param>
        /// <returns></returns>
        public ErrorList ExecuteImmediate(string command, HardwareImmediateExecutionHandler eventHandler, bool clearStack, string bundleName = null)
        {
            // Fire-and-forget: the returned list is always empty, and the outcome reaches the
            // caller only through eventHandler via the callback service. m_working is raised
            // before the item is queued, so CanSwitch reports busy at once. The finally block
            // lowers it on every exit path, including the early returns.
            var errors = new ErrorList();
            Interlocked.Increment(ref this.m_working);

            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    // This static lock makes all immediate commands run one at a time against the
                    // client. Work items queued together wait here on thread-pool threads.
                    lock (_immediateLockObject)
                    {
                        HAL.Client.HardwareJob job;
                        HardwareCommandResult result = this.Service.ExecuteImmediate(command, out job);
                        // With no handler, the command still runs but the item ends at once,
                        // before the stack is read or cleared, so clearStack has no effect.
                        if (eventHandler == null) { return; }
                        var errorList = new List<string>();
                        result.Errors.ForEach(error => errorList.Add(error.Description));
                        // The stack stays empty when the HAL returns no job.
                        var stack = new Stack<string>();
                        if (job != null)
                        {
                            job.GetStack(out stack);
                            if (clearStack) { job.ClearStack(); }
                        }
                        IResourceBundleService resourceBundleService = ServiceLocator.Instance.GetService<IResourceBundleService>();
                        // If the resource bundle changed between the call and completion, the
                        // result is logged and not delivered. A null bundleName skips this check.
                        if (bundleName != null && bundleName != resourceBundleService.CurrentBundleName)
                        {
                            LogHelper.Instance.Log("Bundle started on {0} and attempted to execute on {1}", bundleName, resourceBundleService.CurrentBundleName ?? string.Empty);
                            return;
                        }
                        // If no callback service is registered, the result is not delivered and
                        // nothing is logged.
                        ICallbackService callbackService = ServiceLocator.Instance.GetService<ICallbackService>();
                        if (callbackService != null)
                        {
                            callbackService.EnqueueCallback(new HardwareImmediateExecutionCallback
                            {
                                EventHandler = eventHandler,
                                Command = command,
                                Stack = stack,
                                Errors = errorList,
                                Success = result.Success
                            });
                        }
                    }
                }
                finally
                {
                    Interlocked.Decrement(ref this.m_working);
                }
            });

            return errors;
        }

        /// <summary>
        /// Executes the command as immediate, service bypass command
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public ErrorList ExecuteServiceCommand(string command)
        {
            // Logs the command text at Info before sending it. The command runs synchronously and
            // is not tracked as a job.
            LogHelper.Instance.Log(command, LogEntryType.Info);
            var errors = new ErrorList();
            var result = this.Service.ExecuteServiceCommand(command);
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            return errors;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="status"></param> 
        /// <returns></returns>
        public ErrorList GetSchedulerStatus(out string status)
        {
            var errors = new ErrorList();
            var result = this.Service.GetSchedulerStatus(out status);
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            return errors;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="hardwareJobs"></param>
        /// <returns></returns>
        public ErrorList GetHardwareJobs(out ReadOnlyCollection<IHardwareJob> hardwareJobs)
        {
            // Returns a converted snapshot of the HAL's jobs. StartTime uses "MM/dd/yyyy hh:mm
            // tt", a 12-hour clock with an AM/PM marker, and ExecutionTime uses its default
            // ToString. Status and Priority are enum member names, the form IsComplete(string)
            // parses. A null or empty HAL list gives an empty collection and no errors.
            hardwareJobs = new List<IHardwareJob>().AsReadOnly();
            HAL.Client.HardwareJob[] jobs;
            var errors = new ErrorList();
            HardwareCommandResult result = this.Service.GetJobs(out jobs);
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            else
            {
                if (jobs == null || jobs.Length == 0) { return errors; }
                var rawJobs = new List<IHardwareJob>();
                foreach (HAL.Client.HardwareJob job in jobs)
                {
                    var startTime = !job.StartTime.HasValue ? null : job.StartTime.Value.ToString("MM/dd/yyyy hh:mm tt");
                    var executionTime = !job.ExecutionTime.HasValue ? null : job.ExecutionTime.Value.ToString();
                    rawJobs.Add(new HardwareJob
                    {
                        ID = job.ID,
                        Label = job.Label,
                        StartTime = startTime,
                        ExecutionTime = executionTime,
                        ProgramName = job.ProgramName,
                        Status = job.Status.ToString(),
                        Priority = job.Priority.ToString()
                    });
                }
                hardwareJobs = rawJobs.AsReadOnly();
            }
            return errors;
        }

        /// <summary>
        /// Jobs suspended by SuspendAllJobsForMaintenance that are waiting to be resumed. Null or
        /// empty means none are held. The HAL call fills this array by ref.
        /// </summary>
        private HAL.Client.HardwareJob[] SuspendedMaintenanceModeJobs = null;

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public ErrorList SuspendAllJobsForMaintenance()
        {
            // Does nothing while a non-empty set is held, so a second call cannot overwrite the
            // jobs captured by the first. High is passed as the threshold to
            // SuspendJobsBelowPriority. If the HAL leaves the array empty, the next call tries
            // again.
            var errors = new ErrorList();
            if (SuspendedMaintenanceModeJobs != null && SuspendedMaintenanceModeJobs.Length > 0)
            {
                return errors;
            }
            HardwareCommandResult result = this.Service.SuspendJobsBelowPriority(HardwareJobPriority.High, ref SuspendedMaintenanceModeJobs);
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            return errors;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="suspendedJobs"></param>
        /// <returns></returns>
        public ErrorList GetSuspendedMaintenanceModeJobs(out ReadOnlyCollection<IHardwareJob> suspendedJobs)
        {
            // A null field gives an empty collection. Each held job is converted the same way as
            // in GetHardwareJobs.
            var errors = new ErrorList();
            List<IHardwareJob> rawJobs = new List<IHardwareJob>();
            foreach (HAL.Client.HardwareJob job in SuspendedMaintenanceModeJobs ?? new HAL.Client.HardwareJob[0])
            {
                var startTime = !job.StartTime.HasValue ? null : job.StartTime.Value.ToString("MM/dd/yyyy hh:mm tt");
                var executionTime = !job.ExecutionTime.HasValue ? null : job.ExecutionTime.Value.ToString();
                rawJobs.Add(new HardwareJob
                {
                    ID = job.ID,
                    Label = job.Label,
                    StartTime = startTime,
                    ExecutionTime = executionTime,
                    ProgramName = job.ProgramName,
                    Status = job.Status.ToString(),
                    Priority = job.Priority.ToString()
                });
            }
            suspendedJobs = rawJobs.AsReadOnly();
            return errors;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public ErrorList ResumeAllMaintenanceSuspendedJobs()
        {
            // Does nothing when no jobs are held. The field is cleared after the resume call
            // whether or not it succeeded, so a later SuspendAllJobsForMaintenance can capture a
            // new set.
            var errors = new ErrorList();
            if (SuspendedMaintenanceModeJobs == null || SuspendedMaintenanceModeJobs.Length == 0)
            {
                return errors;
            }

            HardwareCommandResult result = this.Service.ResumeJobs(SuspendedMaintenanceModeJobs);
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            SuspendedMaintenanceModeJobs = null;
            return errors;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public ErrorList GetInitStatus(out string status)
        {
            var errors = new ErrorList();
            var result = this.Service.GetInitStatus(out status);
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            return errors;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="status"></param> 
        /// <returns></returns>
        public ErrorList GetQuickReturnStatus(out string status)
        {
            var errors = new ErrorList();
            var result = this.Service.GetQuickReturnStatus(out status);
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            return errors;
        }

        /// <summary>
        /// NotifyMaintModeState is an informational call - 
        /// It doesn't sound like there's a whole lot that we *need* to do in here.
        /// </summary>
        /// <param name="goingIntoMM"></param>
        /// <returns></returns>
        public ErrorList NotifyMaintModeState(bool goingIntoMM)
        {
            // Passes the flag to the HAL and translates any errors; no local state changes.
            var errors = new ErrorList();
            var result = this.Service.NotifyMaintModeState(goingIntoMM);
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            return errors;        
        }

        /// <summary>
        /// Queues a fraud disc read
        /// </summary>
        /// <param name="eventHandler"></param>
        /// <param name="statusChangeHandler"></param>
        /// <param name="jobId"></param>
        /// <returns></returns>
        public ErrorList ReadFraudDisc(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId)
        {
            // AboveNormal priority, with the same handling as Init.
            jobId = null;
            var errors = new ErrorList();
            HAL.Client.HardwareJob job;
            HardwareCommandResult result = this.Service.ReadFraudDisc(new HardwareJobSchedule { Priority = HardwareJobPriority.AboveNormal }, out job);
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            else { jobId = this.ConfigureJob(job, eventHandler, statusChangeHandler, errors); }
            return errors;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="decksToChange"></param>
        /// <param name="eventHandler"></param>
        /// <param name="statusChangeHandler"></param>
        /// <param name="jobId"></param>
        /// <returns></returns>
        public ErrorList PrepForRedeploy(string[] decksToChange, HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId)
        {
            // An empty deck list is rejected with H004 before the HAL is contacted. Otherwise the
            // job runs at High priority.
            jobId = null;
            var errors = new ErrorList();

            if (decksToChange.Length == 0)
            {
                errors.Add(Error.NewError("H004", "PrepForRedeploy requires at least one deck in the list."
                    , "Correct the values provided so that at least one deck is provided."));
                return errors;
            }

            HAL.Client.HardwareJob job;
            HardwareCommandResult result = this.Service.PrepForRedeploy(decksToChange, new HardwareJobSchedule { Priority = HardwareJobPriority.High }, out job);
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            else { jobId = this.ConfigureJob(job, eventHandler, statusChangeHandler, errors); }
            return errors;
        }
        
        public ErrorList PrepUnloadZone(int rotation, int last_deck, HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId)
        {
            jobId = null;
            var errors = new ErrorList();
            HAL.Client.HardwareJob job;

            HardwareCommandResult result = null;

            // last_deck 0 selects the HAL overload without a last deck. Any other value, including
            // a negative one, is passed through.
            if (last_deck == 0)
            {
                result = this.Service.PrepUnloadZone(rotation, new HardwareJobSchedule { Priority = HardwareJobPriority.High }, out job);
            }
            else
            {
                result = this.Service.PrepUnloadZone(rotation, last_deck, new HardwareJobSchedule { Priority = HardwareJobPriority.High }, out job);
            }

            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            else { jobId = this.ConfigureJob(job, eventHandler, statusChangeHandler, errors); }
            return errors;
        }

        /// <summary>
        /// Specifies if the local state has ABE hardware or not.
        /// </summary>
        /// <param name="hasAbeDevice"></param>
        /// <returns></returns>
        public ErrorList HasAbeDevice(out bool hasAbeDevice)
        {
            // Reads a property of the current client, so the returned list is always empty and no
            // failure is reported this way.
            hasAbeDevice = this.Service.HasABEDevice;
            return new ErrorList();
        }

        /// <summary>
        /// Returns the character that represents the local decoder configured
        /// </summary>
        /// <returns></returns>
        public int BarcodeDecoder
        {
            // The client's BarcodeDecoder value is cast to int.
            get { return (int)this.Service.BarcodeDecoder; }
        }

        /// <summary>
        /// Returns the character that represents the local camera configured
        /// </summary>
        public int CurrentCameraGeneration
        {
            get { return (int)this.Service.CurrentCameraGeneration; }
        }

        /// <summary>
        /// Determines if the router reset is supported
        /// </summary>
        /// <param name="isSupported"></param>
        /// <returns></returns>
        public ErrorList SupportsRouterReset(out bool isSupported)
        {
            // Same pattern as HasAbeDevice: a client property read, with an always-empty error
            // list.
            isSupported = this.Service.SupportsRouterReset;
            return new ErrorList();
        }

        /// <summary>
        /// Resets touchscreen controller
        /// </summary>
        /// <returns></returns>
        public ErrorList ResetTouchScreenController(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId)
        {
            var errors = new ErrorList();
            HAL.Client.HardwareJob job;
            var result = this.Service.ResetTouchscreenController(new HardwareJobSchedule { Priority = HardwareJobPriority.High }, out job);
            // jobId is set only after the HAL call, and it remains null on failure.
            jobId = null;
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            else { jobId = this.ConfigureJob(job, eventHandler, statusChangeHandler, errors); }
            return errors;
        }

        /// <summary>
        /// Power cycles the router
        /// </summary>
        /// <returns></returns>
        public ErrorList PowerCycleRouter(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId)
        {
            var errors = new ErrorList();
            HAL.Client.HardwareJob job;            
            var result = this.Service.PowerCycleRouter(new HardwareJobSchedule { Priority = HardwareJobPriority.High }, out job);
            jobId = null;
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            else { jobId = this.ConfigureJob(job, eventHandler, statusChangeHandler, errors); }
            return errors;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="stats"></param>
        /// <returns></returns>
        public ErrorList GetHardwareCorrectionStats(out ReadOnlyCollection<IHardwareCorrectionStatistic> stats)
        {
            // Initialize the output variables
            var errors = new ErrorList();
            // stats stays null on failure. On success the HAL statistics are converted by
            // Extensions.ToStatList.
            stats = null;

            // Make the call to the HAL Client
            List<HAL.Component.Model.IHardwareCorrectionStatistic> hardwareStats;
            var result = this.Service.GetHardwareCorrectionStats(out hardwareStats);
            
            // Translate error and state objects
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            else
            {
                stats = Extensions.ToStatList(hardwareStats);
            }
            return errors;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="stat"></param>
        /// <param name="stats"></param>
        /// <returns></returns>
        public ErrorList GetHardwareCorrectionStats(HardwareCorrectionStatisticType stat, out ReadOnlyCollection<IHardwareCorrectionStatistic> stats)
        {
            // Initialize the output variables
            var errors = new ErrorList();
            stats = null;

            // Make the call to the HAL Client
            List<HAL.Component.Model.IHardwareCorrectionStatistic> hardwareStats;
            // Extensions.ToStat converts the local statistic type into the form the HAL call
            // takes.
            var result = this.Service.GetHardwareCorrectionStats(Extensions.ToStat(stat), out hardwareStats);

            // Translate error and state objects
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            else
            {
                stats = Extensions.ToStatList(hardwareStats);
            }
            return errors;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="eventHandler"></param>
        /// <param name="statusChangeHandler"></param>
        /// <param name="jobId"></param>
        /// <returns></returns>
        public ErrorList RemoveHardwareCorrectionStats(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId)
        {
            // Initialize output variables
            var errors = new ErrorList();
            // The HAL fills the job through the ref argument, so it starts as null.
            HAL.Client.HardwareJob job = null;

            // Call the HAL Client
            var result = this.Service.RemoveHardwareCorrectionStats(new HardwareJobSchedule { Priority = HardwareJobPriority.High }, ref job);
            jobId = null;

            // Translate error and state objects
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            else { jobId = this.ConfigureJob(job, eventHandler, statusChangeHandler, errors); }
            return errors;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="stat"></param>
        /// <param name="eventHandler"></param>
        /// <param name="statusChangeHandler"></param>
        /// <param name="jobId"></param>
        /// <returns></returns>
        public ErrorList RemoveHardwareCorrectionStats(HardwareCorrectionStatisticType stat, HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId)
        {
            // Initialize output variables
            var errors = new ErrorList();
            HAL.Client.HardwareJob job = null;

            // Call the HAL Client
            var result = this.Service.RemoveHardwareCorrectionStats(Extensions.ToStat(stat), new HardwareJobSchedule { Priority = HardwareJobPriority.High }, ref job);
            jobId = null;

            // Translate error and state objects
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }
            else { jobId = this.ConfigureJob(job, eventHandler, statusChangeHandler, errors); }
            return errors;
        }
        
        /// <summary>
        /// 
        /// </summary>
        /// <param name="callback"></param>
        internal void RefreshHardwareState(Action<MachineConfiguration> callback)
        {
            // Runs a MachineConfiguration against the current client. The configuration is
            // disposed when the using block ends, after the callback returns, so the callback must
            // not keep it. A null callback still runs the configuration.
            IHardwareState localCopy = ServiceLocator.Instance.GetService<IHardwareState>();
            using (var config = new MachineConfiguration(this.Service))
            {
                config.Run();
                if (callback == null) { return; }
                callback(config);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="installDate"></param>
        /// <returns></returns>
        public ErrorList IRHardwareInstalled(out DateTime? installDate)
        {
            // Reads the client's nullable install date. The returned list is always empty.
            installDate = this.Service.IRHardwareInstalled;
            return new ErrorList();
        }          
        
        /// <summary>
        /// 
        /// </summary>
        public string Url
        {
            // Read from the settings store on every access, not cached. Setting it stores the
            // value and calls Reset, which builds a new client and drops every locally tracked
            // job.
            get { return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue("Remote Services\\Store Services", "HardwareServiceURL", DefaultHardwareServiceUrl); }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue("Remote Services\\Store Services", "HardwareServiceURL", value);
                this.Reset();
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public int Timeout
        {
            // Also read from the settings store on each access. Reset reads it when it builds the
            // client.
            get { return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue("Remote Services\\Store Services", "HardwareServiceTimeout", HardwareService.DefaultHardwareServiceTimeout); }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue("Remote Services\\Store Services", "HardwareServiceTimeout", value);
                // Reset builds the client again with the new timeout.
                this.Reset();
            }
        }       

        /// <summary>
        /// Steps in order: track the job, attach handlers, log the stack, Connect, then Resume.
        /// job.ID is returned even when GetStack, Connect or Resume fails. Those errors are
        /// appended to the caller's list, so a caller can receive both a job ID and errors.
        /// </summary>
        internal string ConfigureJob(HAL.Client.HardwareJob job, HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, ErrorList errors)
        {
            // The job is tracked before its handlers are attached, so a terminal status raised
            // during Connect or Resume can still find and remove it. This Add takes the same
            // lock that guards removal and Clear.
            lock (this) { this.m_activeJobs.Add(job); }

            // Messages equal to "DisableCancel" are not forwarded. Exceptions are logged here and
            // not thrown back into the client's event raising. Each job's handler holds the
            // eventHandler passed for that job.
            job.EventRaised += (HAL.Client.HardwareJob j, DateTime timeStamp, string message) =>
            {
                try
                {
                    ICallbackService callbackService = ServiceLocator.Instance.GetService<ICallbackService>();
                    if (eventHandler != null && callbackService != null && message != "DisableCancel")
                    {
                        callbackService.EnqueueCallback(new HardwareEventCallback { EventHandler = eventHandler, TimeStamp = timeStamp.ToString(), JobId = j.ID, Message = message });
                    }
                }
                catch (Exception e)
                {
                    LogHelper.Instance.Log("An unhandled exception was raised in job.EventRaised handler.", e);
                }
            };

            // The status callback is queued before the job is disconnected and removed, so the
            // handler still receives the terminal status. The terminal set matches IsComplete.
            job.StatusChanged += (HAL.Client.HardwareJob j, HardwareJobStatus jobStatus) =>
            {
                try
                {
                    ICallbackService callbackService = ServiceLocator.Instance.GetService<ICallbackService>();
                    if (statusChangeHandler != null && callbackService != null)
                    {
                        callbackService.EnqueueCallback(new HardwareStatusChangeCallback { EventHandler = statusChangeHandler, JobId = j.ID, Status = jobStatus.ToString() });
                    }
                    switch (jobStatus)
                    {
                        case HardwareJobStatus.Cancelled:
                        case HardwareJobStatus.Aborted:
                        case HardwareJobStatus.Completed:
                        case HardwareJobStatus.CompletedWithError:
                            LogHelper.Instance.Log("Disconnect from job '{0}', removing from active job list.", j.ID);
                            j.Disconnect();
                            this.RemoveJobFromActiveJobList(j.ID);
                            break;
                    }
                }
                catch (Exception e)
                {
                    LogHelper.Instance.Log("An unhandled exception was raised in job.StatusChanged handler.", e);
                }
            };

            Stack<string> stack;
            // The stack is read only for logging. A failure is recorded in errors, but
            // configuration continues.
            HardwareCommandResult result = job.GetStack(out stack);
            if (!result.Success)
            {
                result.Errors.AddToLocalErrorList(errors);
                LogHelper.Instance.Log("The call to HAL's GetStack failed.");
            }
            else
            {
                LogHelper.Instance.Log("HAL stack for job: {0}, script: {1}", job.ID, job.ProgramName);
                foreach (string item in stack)
                {
                    LogHelper.Instance.Log("...{0}", item);
                }
                if (stack.Count == 0)
                {
                    LogHelper.Instance.Log("...The HAL stack is empty for this job.");
                }
            }

            // Resume is attempted even if Connect failed, and both failures are collected.
            result = job.Connect();
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }

            result = job.Resume();
            if (!result.Success) { result.Errors.AddToLocalErrorList(errors); }

            return job.ID;
        }

        /// <summary>
        /// 
        /// </summary>
        /// True is we're a test implementation
        /// <returns></returns>
        public bool IsTest()
        {
            // Always false for this implementation.
            return false;
        }

        /// <summary>
        /// Static, so every ExecuteImmediate work item shares this one lock.
        /// </summary>
        private static object _immediateLockObject = new object();
    }
}
