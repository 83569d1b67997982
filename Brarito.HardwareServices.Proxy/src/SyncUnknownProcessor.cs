/*
 * Finds storage locations whose item is reported as unknown and queues them for a targeted
 * location sync, at most once per day. Initialize reads settings and starts a one-minute timer,
 * and ScheduleJob starts a soft-sync job inside a configured time window. Each timer tick looks
 * for that job's completion, and ProcessSoftSyncComplete turns its results into a list of
 * locations, using per-location counts kept in a JSON data file to cap how many times one spot is
 * retried. A queued location sync only records the run date once ProcessSyncLocationsComplete sees
 * it finish without errors.
 */
using Brarito.Core;
using Brarito.HardwareServices.Proxy.ComponentModel;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Timers;

namespace Brarito.HardwareServices.Proxy
{
    public class SyncUnknownProcessor : LocationSyncJobProcessorBase, ISyncUnknownProcessor
    {
        private IDataFileStoreService _fileService;
        private IMachineSettingsStore _machineSettings;

        private string _dataPath;
        private int _maxSyncCount;
        private int? _qlmDeck;

        private const string DATAFILENAME = "SyncCounts";
        private const string SOFTSYNCJOBNAME = "SyncUnknowns";
        private const string SYNCJOBNAME = "SyncUnknownLocations";

        /// <summary>
        /// The constructor is private, so code reaches the single instance through Instance.
        /// </summary>
        private SyncUnknownProcessor() { }
        /// <summary>
        /// If the hardware service or hardware state cannot be found, this returns before the data
        /// file, settings and timer are set up, so no timer is started.
        /// </summary>
        public void Initialize()
        {
            _machineSettings = ServiceLocator.Instance.GetService<IMachineSettingsStore>();
            _hardwareService = ServiceLocator.Instance.GetService<IHardwareService>();
            if (_hardwareService == null)
            {
                LogHelper.Instance.Log("SyncUnknownProcessor: Unable to locate Hardware Service.");
                return;
            }

            var hardwareState = ServiceLocator.Instance.GetService<IHardwareState>();
            if (hardwareState == null)
            {
                LogHelper.Instance.Log("SyncUnknownProcessor: Unable to locate Hardware State.");
                return;
            }

            _qlmDeck = hardwareState.QlmDeckAsNumber;

            var engineApp = ServiceLocator.Instance.GetService<IEngineApplication>();
            _dataPath = Path.Combine(engineApp.DataPath, SOFTSYNCJOBNAME);
            _fileService = new DataFileStoreService();
            _fileService.Initialize("SyncUnknownCounts", _dataPath, "json", "corrupt", false);

            var configuration = ServiceLocator.Instance.GetService<IConfigurationService>();
            if (!configuration.TryGetValue("system", "General", "SyncUnknownEnabled", out _isEnabled))
            {
                _isEnabled = true;
            }
            // A missing value and a configured value of 0 both end up as the default of 3.
            configuration.TryGetValue("system", "General", "MaxUnknownSyncs", out _maxSyncCount);
            if (_maxSyncCount == 0)
            {
                _maxSyncCount = 3;
            }

            string timespanBeginStr;
            if (!configuration.TryGetValue("system", "General", "SyncUnknownStartTimeRangeBegin", out timespanBeginStr))
            {
                timespanBeginStr = "1:00";
            }
            string timespanEndStr;
            if (!configuration.TryGetValue("system", "General", "SyncUnknownStartTimeRangeEnd", out timespanEndStr))
            {
                timespanEndStr = "3:00";
            }
            // TimeSpan.Parse throws on a configured string it cannot parse.
            _timespanBegin = TimeSpan.Parse(timespanBeginStr);
            _timespanEnd = TimeSpan.Parse(timespanEndStr);

            _timer = new Timer { Interval = 60000.0 };
            _timer.Elapsed += new ElapsedEventHandler(TimerElapsed);
            _timer.Enabled = true;
        }
        /// <summary>
        /// Runs on a timer thread every 60 seconds and only acts once a job named SOFTSYNCJOBNAME
        /// is reported complete.
        /// </summary>
        private void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            IHardwareJob completedJob = GetCompetedJob(new List<string> { SOFTSYNCJOBNAME });
            if (completedJob != null)
                ProcessSoftSyncComplete(completedJob);
        }

        public static SyncUnknownProcessor Instance => Singleton<SyncUnknownProcessor>.Instance;

        /// <summary>
        /// With forceSync the kiosk ID check, the already-scheduled check and the last-run date
        /// check are all skipped, so the soft sync is started even if one ran today.
        /// </summary>
        public void ScheduleJob(bool forceSync = false)
        {
            if (!_isEnabled)
                return;

            var runSync = forceSync;
            var syncTime = ScheduleSyncTime(_timespanBegin, _timespanEnd, true);
            if (!forceSync)
            {
                var storeManager = ServiceLocator.Instance.GetService<IStoreManager>();
                if (storeManager?.KioskId == null || storeManager.KioskId == 0)
                {
                    runSync = false;
                    LogHelper.Instance.Log("No Kiosk ID was found. SyncUnknowns will not be run today.");
                    // Recording today's date here means a later call on the same day compares the
                    // sync date against today.
                    UpdateLastUnknownSyncDate();
                }
                else if (IsJobAlreadyScheduled(new List<string> { SOFTSYNCJOBNAME, SYNCJOBNAME }))
                {
                    LogHelper.Instance.Log($"HardwareFunctions.SyncUnknowns: Uknown Sync already scheduled. This run would have been scheduled for {syncTime.ToString()}. Run Sync = {runSync}");
                    runSync = false;
                }
                else if (DateTime.TryParse(_machineSettings.GetValue("Local Services\\Hardware Services", "LastUknownSyncDate", string.Empty), out var prevSyncDate))
                {
                    // Compares calendar days only: a previous run on day D blocks a sync time that
                    // also falls on day D and allows one on day D+1.
                    runSync = syncTime.Date > prevSyncDate.Date;
                    LogHelper.Instance.Log($"HardwareFunctions.SyncUnknowns: Previous Uknown Sync run was {prevSyncDate.ToString()}. Next run scheduled for {syncTime.ToString()}. Run Sync = {runSync}");
                }
                else
                {
                    runSync = true;
                    LogHelper.Instance.Log("HardwareFunctions.SyncUnknowns: No previous Unknown Sync run found. Running Sync");
                }
            }
            if (runSync)
                StartSync(SOFTSYNCJOBNAME, syncTime);
        }

        // Start SyncUnknown

        private void ProcessSoftSyncComplete(IHardwareJob job)
        {
            // The soft-sync job is trashed at the end whether or not its results had errors.
            var results = _hardwareService.GetProgramResults(job.ID, out var hardwareResults);
            if (results.ErrorCount == 0)
            {
                var locationCounts = GetLocationCounts();
                var syncLocations = GetLocationsToSync(hardwareResults, locationCounts);

                // The list holds two entries per location, so more than one entry means at least
                // one location was found.
                var foundMany = syncLocations.Count > 1;
                if (foundMany)
                {
                    // Counts are saved only when the queue call succeeds, so a failed queue
                    // discards this run's increments. The run date is left for
                    // ProcessSyncLocationsComplete to set.
                    if (QueueSyncLocations(job.ID, syncLocations))
                        SaveLocationCounts(locationCounts);
                }
                else
                {
                    LogHelper.Instance.Log("SyncUnknowns: No Unknown locations found to sync.");
                    SaveLocationCounts(locationCounts);
                    UpdateLastUnknownSyncDate();
                }
            }
            else
                LogErrors(results, "GetProgramResults");
            _hardwareService.Trash(job.ID);
        }

        /// <summary>
        /// Changes locationCounts in place, and the caller decides whether to save it. Returns a
        /// flat list of slot and deck pairs.
        /// </summary>
        private List<int> GetLocationsToSync(ReadOnlyCollection<IHardwareResult> hardwareResults, Dictionary<int, SyncCount> locationCounts)
        {
            var SyncLocations = new List<int>();
            foreach (var hardwareResult in hardwareResults)
            {
                if (hardwareResult.Code == "SoftSync")
                {
                    var locationKey = LocationKey(hardwareResult.Deck, hardwareResult.Slot);
                    // Unknown items on the deck that matches _qlmDeck are handled like known
                    // items, so their count entry is removed.
                    if (hardwareResult.ItemID == "UNKNOWN" && hardwareResult.Deck != _qlmDeck)
                    {
                        var syncLocation = true;
                        if (locationCounts.ContainsKey(locationKey))
                        {
                            // With a maximum of 3, the first sighting stores 1, the next two raise
                            // it to 2 and 3, and the fourth sighting is skipped without
                            // incrementing. A location is therefore synced at most three times in
                            // a row.
                            if (locationCounts[locationKey].TimesSyncedUnknown >= _maxSyncCount)
                                syncLocation = false;
                            else
                                locationCounts[locationKey].TimesSyncedUnknown++;
                        }
                        else
                            locationCounts.Add(locationKey, new SyncCount { Deck = hardwareResult.Deck, Slot = hardwareResult.Slot, TimesSyncedUnknown = 1 });

                        if (syncLocation)
                        {
                            // Slot is added before deck, and QueueSyncLocations passes the list to
                            // SyncLocations in that order.
                            SyncLocations.Add(hardwareResult.Slot);
                            SyncLocations.Add(hardwareResult.Deck);
                        }
                    }
                    else if (locationCounts.ContainsKey(locationKey))
                        locationCounts.Remove(locationKey);
                }
            }
            return SyncLocations;
        }

        private bool QueueSyncLocations(string jobId, List<int> syncLocations)
        {
            // Results that come back non-empty count as failure. The jobId checked below is the
            // finished soft-sync job's ID, not the new job's.
            var results = _hardwareService.SyncLocations(null, null, SYNCJOBNAME, null, syncLocations, out var hardwareJobResult);
            var returnBool = !string.IsNullOrEmpty(jobId) && !results.Any();
            var attempted = returnBool ? "Successfully" : "Unsuccessfully";
            // The location count is half the list length because each location takes two entries.
            LogHelper.Instance.Log($"{attempted} scheduled job: {(hardwareJobResult ?? string.Empty)} - {SYNCJOBNAME} with {syncLocations.Count / 2} locations.");
            return returnBool;
        }

        /// <summary>
        /// This is the only place a queued location sync records the run date, and it does so only
        /// when the job reports no errors.
        /// </summary>
        public void ProcessSyncLocationsComplete(string jobId)
        {
            var results = _hardwareService.GetProgramResults(jobId, out var hardwareResults);
            if (results.ErrorCount == 0)
                UpdateLastUnknownSyncDate();
            else
                LogErrors(results, SYNCJOBNAME);
        }

        private static void UpdateLastUnknownSyncDate()
        {
            // Stored with DateTime.ToString in the current culture and read back in ScheduleJob
            // with DateTime.TryParse. The key string must stay identical in both places.
            var message = DateTime.Now.ToString();
            LogHelper.Instance.Log($"SyncUnknownProcessor: Setting LastUnknownSyncDate to {message}");
            ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue("Local Services\\Hardware Services", "LastUknownSyncDate", message);
        }

        private void SaveLocationCounts(Dictionary<int, SyncCount> locationCounts)
        {
            if (!_fileService.Set(DATAFILENAME, new SyncCounts { Counts = locationCounts }))
                LogHelper.Instance.Log("SyncUnknownProcessor failed to save sync counts.");
        }

        /// <summary>
        /// If the file cannot be read, this starts from an empty dictionary, which gives every
        /// unknown location a fresh count.
        /// </summary>
        private Dictionary<int, SyncCount> GetLocationCounts()
        {
            return _fileService.Get<SyncCounts>(DATAFILENAME, out var syncCounts) ? 
                syncCounts.Counts : new Dictionary<int, SyncCount>();
        }

        /// <summary>
        /// For example, deck 3 slot 45 gives 3045. Keys stay distinct only while slot numbers are
        /// below 1000.
        /// </summary>
        private static int LocationKey(int Deck, int Slot)
        {
            return Deck * 1000 + Slot;
        }
    }

    /// <summary>
    /// Tracks how many consecutive soft syncs have reported this deck and slot as unknown.
    /// </summary>
    public class SyncCount
    {
        public int Deck { get; set; }
        public int Slot { get; set; }
        public int TimesSyncedUnknown { get; set; }
    }
    /// <summary>
    /// Wrapper object stored in the data file, keyed by LocationKey values.
    /// </summary>
    public class SyncCounts
    {
        public Dictionary<int, SyncCount> Counts { get; set; }
    }
}
