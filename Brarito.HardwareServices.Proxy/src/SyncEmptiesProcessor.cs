/*
 * Runs the empty-location sync as a two-stage job pipeline. Initialize must run first: it resolves
 * the hardware service, reads the enabled flag and time window from configuration, and starts a
 * one-minute timer. ScheduleJob submits a SoftSync job labelled SyncEmpty unless a SyncEmpty or
 * SyncEmptyLocations job is already pending, running or suspended. Each timer tick looks for a
 * completed SyncEmpty job, schedules a SyncEmptyLocations job for the locations reported empty,
 * and then trashes the finished job. Access goes through the singleton Instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Brarito.Core;
using Brarito.HardwareServices.Proxy.ComponentModel;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.HardwareServices.Proxy
{
    public class SyncEmptiesProcessor : LocationSyncJobProcessorBase, ISyncEmptiesProcessor
    {
        /// <summary>
        /// Label of the second-stage job, which syncs the empty locations that were found.
        /// </summary>
        private const string SYNCJOBNAME = "SyncEmptyLocations";
        /// <summary>
        /// Label of the first-stage SoftSync job, which finds the empty locations.
        /// </summary>
        private const string SOFTSYNCJOBNAME = "SyncEmpty";

        private SyncEmptiesProcessor()
        {
        }

        public void Initialize()
        {
            _hardwareService = ServiceLocator.Instance.GetService<IHardwareService>();
            // When the service is missing, the timer is never created, so no completed job is ever
            // processed.
            if (_hardwareService == null)
            {
                LogHelper.Instance.Log("SyncEmptiesProcessor: Unable to locate Hardware Service.");
                return;
            }

            var configurationService = ServiceLocator.Instance.GetService<IConfigurationService>();
            
            // Missing settings fall back to enabled and a 1:00 to 3:00 window. TimeSpan.Parse
            // throws on a configured value it cannot parse.
            if (!configurationService.TryGetValue("system", "General", "SyncEmptyEnabled", out _isEnabled))
            {
                _isEnabled = true;
            }

            string strBegin;
            if (!configurationService.TryGetValue("system", "General", "SyncEmptyStartTimeRangeBegin", out strBegin))
            {
                strBegin = "1:00";
            }

            string strEnd;
            if (!configurationService.TryGetValue("system", "General", "SyncEmptyStartTimeRangeEnd", out strEnd))
            {
                strEnd = "3:00";
            }

            _timespanBegin = TimeSpan.Parse(strBegin);
            _timespanEnd = TimeSpan.Parse(strEnd);

            _timer = new System.Timers.Timer(60000); // Check every minute.
            _timer.Elapsed += _timer_Elapsed;
            _timer.Enabled = true;
        }

        private void _timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Polls once a minute; processing ends by calling Trash on the job's ID.
            var job = GetCompetedJob(new List<string> { SOFTSYNCJOBNAME });
            if (job != null)
            {
                ProcessSoftSyncComplete(job);
            }
        }

        public static SyncEmptiesProcessor Instance
        {
            get
            {
                return Singleton<SyncEmptiesProcessor>.Instance;
            }
        }


        public void ScheduleJob()
        {
            if (!_isEnabled)
            {
                return;
            }
            // Because startIfInwindow is false, the 20-minute delay has no effect, and the result
            // is the window start plus the current minute, either today or tomorrow.
            var dateTimeToSchedule = ScheduleSyncTime(_timespanBegin, _timespanEnd, false, 20);
            var jobAlreadyScheduled = false;

            // Both stage labels are checked, so no new SoftSync is queued while either stage of an
            // earlier run is still pending, running or suspended.
            if (IsJobAlreadyScheduled(new List<string> { SOFTSYNCJOBNAME, SYNCJOBNAME }))
            {
                LogHelper.Instance.Log("HardwareFunctions.SyncEmpties: Sync Empty Locations already scheduled. This run would have been scheduled for " + dateTimeToSchedule.ToString() + ".");
                jobAlreadyScheduled = true;
            }
            if (!jobAlreadyScheduled)
            {
                LogHelper.Instance.Log("Scheduling Sync Empty job for " + dateTimeToSchedule.ToString());
                StartSync(SOFTSYNCJOBNAME, dateTimeToSchedule);
            }
        }

        private void ProcessSoftSyncComplete(IHardwareJob job)
        {
            ErrorList hardwareErrors;
            ReadOnlyCollection<IHardwareResult> results;
            hardwareErrors = _hardwareService.GetProgramResults(job.ID, out results);
            if (hardwareErrors.ErrorCount == 0)
            {
                var slots = new List<int>();

                // Build list of Empty locations from softsync results.
                foreach (var result in results)
                {
                    // Each EMPTY SoftSync result adds two entries, slot then deck, so the list
                    // holds flat pairs; for example, deck 3 slot 12 adds 12 and then 3.
                    if (result.Code == "SoftSync" && result.ItemID == "EMPTY")
                    {
                        slots.Add(result.Slot);
                        slots.Add(result.Deck);
                    }
                }

                // A count above 1 means at least one pair was found; the log divides the count by
                // 2 to report the number of locations.
                if (slots.Count > 1)
                {
                    string jobId;
                    var errors = _hardwareService.SyncLocations(null, null, SYNCJOBNAME, null, slots, out jobId);

                    var isSuccessfullySchedule = !string.IsNullOrEmpty(jobId) && !errors.Any()
                        ? "Successfully"
                        : "Unsuccessfully";

                    LogHelper.Instance.Log(string.Format("{0} scheduled job: {1} - {2} with {3} locations.", isSuccessfullySchedule, jobId ?? string.Empty, SYNCJOBNAME, (slots.Count() / 2)));
                }
                else
                {
                    LogHelper.Instance.Log("No Empty locations found to sync.");    
                }
            }
            else
            {
                LogErrors(hardwareErrors, "GetProgramResults");
            }
            // Runs whether or not the results could be read, so the job is also discarded after a
            // failed GetProgramResults.
            _hardwareService.Trash(job.ID);
        }
    }
}
