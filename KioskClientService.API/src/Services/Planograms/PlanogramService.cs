using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using KioskClientService.API.Services.App;
using KioskClientService.API.Services.ProxyApi;
using KioskClientService.API.App;
using System.Net;
using KioskClientService.API.Services.Configuration;
using System.ComponentModel.Design;
using Coravel.Queuing.Interfaces;

namespace KioskClientService.API.Services.Planograms
{
    public class PlanogramService : IPlanogramService
    {
        private readonly IApplicationSettings        _settings;
        private readonly ProxyApi.IProxyApi         _proxyApi;
        private readonly IStoreService               _storeService;
        private readonly IHttpService                _httpService;
        private readonly ILogger<IPlanogramService>  _logger;
        private readonly IPersistentDataCacheService _persistentDataCacheService;
        private readonly IKioskConfiguration         _kioskConfiguration;

        private static int _updatePeriod = 3600; // In seconds, time to wait until checking for planogram updates on server
        // Note the random value uses max as _updatePeriod - 300 to make sure it is at least 5 minutes before _updatePeriod occurs
        private static int _updateSeconds = new Random().Next(0, _updatePeriod - 300);

        private readonly string _planogramPath;

        private const string CACHE_FILE_NAME = "CurrentPlanograms";
        private const string SELECTED_PLANOGRAM_FILENAME = "selected_planogram.json";
        /// <summary>
        /// With _updatePeriod of 3600, retries are capped at 3600 / 300 = 12 attempts, roughly one
        /// update period.
        /// </summary>
        private const int DOWNLOAD_RETRY_DELAY_MINUTES = 5;

        // Static so all instances use the same values
        private static DateTime?   _lastSync = null;
        /// <summary>
        /// Guards only _lastSync; the cache file and downloads are not covered by this lock.
        /// </summary>
        private static object      _syncObject = new object();

        public PlanogramService(IApplicationSettings settings,
                                IProxyApi  proxyApi,
                                IStoreService storeService,
                                IHttpService httpService,
                                IPersistentDataCacheService cache,
                                IOptionsSnapshotKioskConfiguration optionsSnapshotKioskConfiguration,
                                ILogger<IPlanogramService> logger)
        {
            _settings   = settings;
            _proxyApi   = proxyApi;
            _storeService = storeService;
            _httpService = httpService;
            _persistentDataCacheService = cache;
            _kioskConfiguration = optionsSnapshotKioskConfiguration;
            _logger       = logger;
            // Relative to the store data path; the folder is created lazily by CheckPlanogramPath
            // before any file access.
            _planogramPath = Path.Combine(_storeService.DataPath, _settings.AppSettings.PlanogramFolder);
        }

        /// <summary>
        /// Return a list of all valid planograms. Note the start date is not examined (expired and upcoming planograms will be included)
        /// </summary>
        /// <returns></returns>
        public List<Planogram> GetValidPlanograms(string filenameSearch = "*")
        {
            List<Planogram> result = new List<Planogram>();

            CheckPlanogramPath(_planogramPath);

            // Get *.xps
            List<string> files = Directory.GetFiles(_planogramPath, filenameSearch + ".xps").ToList();
            
            foreach (string file in files)
            {
                // Files that Planogram.Create cannot parse yield null and are silently left out.
                Planogram p = Planogram.Create(file, _logger);
                if (p != null)
                {
                    result.Add(p);
                }
            }
            return result;
        }

        /// <summary>
        /// Return a list of all planograms for which the start date is past. Only one planogram (the most recent) for each unique name is returned
        /// </summary>
        /// <param name="filenameSearch"></param>
        /// <returns></returns>
        public List<Planogram> GetActivePlanograms(string filenameSearch = "*")
        {
            List<Planogram> result = new List<Planogram>();

            if (_kioskConfiguration.KioskClientDefault.PlanogramSyncEnabled)
            {
                List<Planogram> validPlanograms = GetValidPlanograms(filenameSearch);

                // Names are grouped case- and whitespace-insensitively, and the newest started
                // entry per group wins; future-dated files are excluded.
                var activeList = validPlanograms.Where(p => p.StartDate <= DateTime.Now).GroupBy(p => p.Name.ToLower().Trim());
                foreach (var activePlanogram in activeList)
                {
                    result.Add(activePlanogram.OrderByDescending(p => p.StartDate).First());
                }
            }
            else
            {
                _logger.LogInfoWithSource($"GetActivePlanograms called but planogram sync is not enabled in the config. No planograms will be returned.", nameof(GetActivePlanograms));
                // Returns an empty list rather than null when sync is disabled, so callers can
                // always enumerate.
                return result;
            }

            return result;
        }

        /// <summary>
        /// Return the planogram that has been associated with this kiosk.
        /// If no planogram has been selected, or if the selected planogram is inactive, null will be returned
        /// </summary>
        /// <returns></returns>
        public async Task<Planogram> GetSelectedPlanogram()
        {
            Planogram result = null;

            SelectedPlanogramInfo selectedPlanogram = await GetSelectedPlanogramInfo();

            // GetSelectedPlanogramInfo always returns an object, but a deserialised file
            // containing "null" would make selectedPlanogram null here.
            if (!string.IsNullOrWhiteSpace(selectedPlanogram.Name))
            {
                List<Planogram> planograms= GetActivePlanograms(selectedPlanogram.Name + "_*");
                // Filtering by the name prefix leaves at most one group in practice, so the first
                // entry is that group's newest active planogram.
                result = planograms.FirstOrDefault(); //This returns the newest planogram with this name that is currently valid
            }

            return result;
        }
        /// <summary>
        /// Set which planogram should be associated with this kiosk. The planogram should be active or this call will fail
        /// </summary>
        /// <param name="planogramName"></param>
        /// <returns></returns>
        public async Task<SavePlanogramInfoResponse> SaveSelectedPlanogram(string planogramName)
        {
            // Checks valid files, not active ones, so a planogram whose start date is still in the
            // future can be selected.
            var validPlanograms = GetValidPlanograms(planogramName + "_*");  

            if (validPlanograms.Count == 0)
            {
                return new SavePlanogramInfoResponse { StatusCode = HttpStatusCode.BadRequest, Error = $"No valid planograms exist matching the name {planogramName}" };
            }

            SelectedPlanogramInfo info = new SelectedPlanogramInfo { Name = planogramName };

            return await SaveSelectedPlanogramInfo(info);
        }


        /// <summary>
        /// Sync the list of available planograms from the server. If any planogram has changed it will be downloaded as well
        /// </summary>
        /// <param name="forceDownload"></param>
        /// <returns></returns>
        public async Task<SyncPlanogramsResponse> SyncPlanograms(bool forceDownload = false)
        {
            SyncPlanogramsResponse result = new SyncPlanogramsResponse();

            SyncPlanogramInfo lastResult = await GetSyncInfo();
            // Make this call first 
            APIResponse<GetPlanogramsResponse> syncResult = await _proxyApi.GetPlanograms(_storeService.KioskId, forceDownload ? null: lastResult?.LatestChange);

            if (!syncResult.IsSuccessStatusCode ||  syncResult.Response == null || syncResult.Response.Planograms == null)
            {
                result.StatusCode = HttpStatusCode.InternalServerError;
                string error = syncResult.Response?.Error ?? syncResult.Errors?.FirstOrDefault()?.Message ?? "Error retreiving Planograms from server";
                _logger.LogErrorWithSource($"Unable to retrieve plangoram list from the server, status code: {syncResult.StatusCode}, error: {error}", nameof(SyncPlanograms));
                result.Error = error;
                return result;
            }

            SyncPlanogramInfo syncInfo = null;

            // AlreadyReported means nothing changed since LatestChange; syncInfo stays null and
            // the stored list is reused.
            if (syncResult.StatusCode == HttpStatusCode.AlreadyReported)
            {
                _logger.LogInfoWithSource($"No new planogram data was returned for last change date {lastResult?.LatestChange}", nameof(SyncPlanograms));
            }
            else
            {
                List<PlanogramInfo> syncList = syncResult.Response.Planograms;
                // An empty successful response keeps the previous change date, or the minimum date
                // if there was none.
                DateTime newLastUpdate = syncList.Select(p => p.LastUpdateUtc).DefaultIfEmpty(lastResult?.LatestChange ?? DateTime.MinValue).Max();

                syncInfo = new SyncPlanogramInfo { ForceDownload = forceDownload, LatestChange = newLastUpdate, Planograms = syncList };
            }

            lock(_syncObject)
            {
                // Recorded even when nothing changed, so NeedsUpdate measures from the last
                // successful server contact.
                _lastSync = DateTime.Now;
            }


            // Files are also synced when nothing changed but the previous download never
            // completed.
            if (  syncInfo != null || lastResult.SyncComplete == false)
            {
                // Sync info must be persisted first because SyncFilesIfNeeded reads it back from
                // the cache rather than taking it as an argument.
                if (syncInfo == null || await _persistentDataCacheService.Write(syncInfo, CACHE_FILE_NAME))
                {
                    // Fire-and-forget: the response returns before downloads finish, and failures
                    // surface only in the log.
                    Task t = Task.Run(async () =>
                    {
                        await SyncFilesIfNeeded().ConfigureAwait(false);
                        return;
                    });
                }
                else
                {
                    _logger.LogErrorWithSource("Unable to store sync info to the persistent data cache.", nameof(SyncPlanograms));
                    result.Error = "Error storing sync data";
                    result.StatusCode = HttpStatusCode.InternalServerError;
                }
            }

            return result;
        }

        public async Task SyncFilesIfNeeded(int retryCount = 0)
        {
            try
            {
                SyncPlanogramInfo syncInfo = await GetSyncInfo();
                // A completed sync makes this a no-op, so repeated or overlapping calls do no
                // work.
                if (syncInfo.SyncComplete)
                {
                    return;
                }

                CheckPlanogramPath(_planogramPath);

                // If planograms are being downloaded, prepare a list of every planogram on the server that needs to be downloaded, and one of every planogram that was removed
                DirectoryInfo d = new DirectoryInfo(_planogramPath);
                List<FileInfo> localFiles = d.GetFiles("*.xps").ToList();
                List<PlanogramInfo> serverPlanograms = syncInfo.Planograms;
                bool forceDownload = syncInfo.ForceDownload;

                // A file is fetched when forced, absent locally, or older than the server's update
                // time; names compare case-insensitively.
                var downloadList = serverPlanograms.Where(p => forceDownload ||
                                                            !localFiles.Any(f => f.Name.ToUpper() == p.Filename.ToUpper()) ||
                                                            localFiles.Any(f => f.Name.ToUpper() == p.Filename.ToUpper() && f.LastWriteTimeUtc < p.LastUpdateUtc)
                                                            ).ToList();
                // Lazy query over the snapshot taken before downloading, so newly downloaded files
                // are never deleted.
                var deleteList = localFiles.Where(f => !serverPlanograms.Any(p => p.Filename.ToUpper() == f.Name.ToUpper())
                                              );

                // Download the result
                bool success = await DownloadPlanograms(downloadList, _planogramPath);
                // Deletions and the completion flag happen only after every download succeeded, so
                // a failed run keeps old files and stays incomplete.
                if (success)
                {
                    // Delete the stale files
                    foreach (var file in deleteList)
                    {
                        _logger.LogInfoWithSource($"Deleting planogram {file.Name}", nameof(SyncFilesIfNeeded));
                        DeleteFile(_planogramPath, file.Name);
                    }
                    syncInfo.SyncComplete = true;

                    await _persistentDataCacheService.Write(syncInfo, CACHE_FILE_NAME);

                    return;
                }
            }
            catch(Exception ex)
            {
                _logger.LogErrorWithSource(ex, "Exception syncing planograms", nameof(SyncFilesIfNeeded));
            }

            // Reached after an exception or a failed download; both share the same retry budget.
            int maxRetries = _updatePeriod / 300;

            if (++retryCount >= maxRetries)
            {
                _logger.LogErrorWithSource("Sync files reached maximum retry count. Stopping the process.", nameof(SyncFilesIfNeeded));
                return;
            }

            // If an occurs or download errors occur, the process will repeat after 5 miniutes from the time of the last repeat
            _logger.LogInfoWithSource($"Retrying planogram sync in {DOWNLOAD_RETRY_DELAY_MINUTES} minutes", nameof(SyncFilesIfNeeded));
            TimeSpan delay = TimeSpan.FromMinutes(DOWNLOAD_RETRY_DELAY_MINUTES);
            // Each retry runs detached after the delay, passing the incremented count so the chain
            // stops at maxRetries.
            Task t = Task.Run(async () =>
            {
                await Task.Delay(delay);
                await SyncFilesIfNeeded(retryCount).ConfigureAwait(false);
                return;
            });
        }


        /// <summary>
        /// Kick of a sync job if it has been more than 1 hour since the last time we synced
        /// </summary>
        /// <returns></returns>
        public async Task RefreshIfNeeded()
        {
            _logger?.LogInfoWithSource($"Started with random refresh delay of {_updateSeconds} seconds", nameof(RefreshIfNeeded));

            // cache.Modified is the cache file age, used alongside the in-memory _lastSync.
            PersistentDataWrapper<SyncPlanogramInfo> cache = await _persistentDataCacheService.Read<SyncPlanogramInfo>(CACHE_FILE_NAME);

            if (cache == null || cache.Data == null)
            {
                _logger?.LogInfoWithSource("Cache is not set - refreshing", nameof(RefreshIfNeeded));
                await SyncPlanograms(false);
                return;
            }
            else
            {
                // A missing cache always syncs; otherwise timing is decided by NeedsUpdate.
                if (NeedsUpdate(DateTime.Now - cache.Modified))
                {
                    _logger?.LogInfoWithSource($"Cache is from {cache.Modified} - refreshing", nameof(RefreshIfNeeded));
                    await SyncPlanograms(false);
                }
            }
        }

        private async Task<SyncPlanogramInfo> GetSyncInfo()
        {
            _logger?.LogInfoWithSource("Started", nameof(GetSyncInfo));
            PersistentDataWrapper<SyncPlanogramInfo> cache = await _persistentDataCacheService.Read<SyncPlanogramInfo>(CACHE_FILE_NAME);

            if (cache == null || cache.Data == null)
            {
                _logger?.LogInfoWithSource("Cache is not set", nameof(GetSyncInfo));
                // An empty info has SyncComplete false and an empty list, so a later file sync
                // would delete all local planograms if it ran.
                return new SyncPlanogramInfo();
            }
            
            return cache.Data;
        }

        private async Task<bool> DownloadPlanograms(List<PlanogramInfo> downloadList, string path)
        {
            // Used to move the recently selected planogram download first
            SelectedPlanogramInfo selectedPlanogram = await GetSelectedPlanogramInfo();
         
            // Download Planograms one at a time, stopping at the first failure
            foreach (var planogram in downloadList.OrderBy(d => d.Name == selectedPlanogram?.Name ? 0 : 1))
            {
                /* This is a little complicated - we need to make sure the files flush to disk as we go or multiple downloads will write over one another and fail.
                 * So instead of using task.WhenAll, we make a list of downloads, and execute them one at a time */

                try
                {
                    _logger.LogInfoWithSource($"Downloading planogram {planogram.Filename}", nameof(DownloadPlanograms));

                    string targetFile = Path.Combine(path, planogram.Filename ?? string.Empty);
                    // Rejects empty names and names that resolve outside the planogram folder,
                    // such as ones containing "..", before writing.
                    if (string.IsNullOrWhiteSpace(planogram.Filename) || !IsInsideFolder(path, targetFile))
                    {
                        _logger.LogErrorWithSource($"Skipping planogram with invalid file name {planogram.Filename}", nameof(DownloadPlanograms));
                        // A skipped entry does not fail the whole download run.
                        continue;
                    }

                    try
                    {
                        APIResponse<byte[]> download = await _httpService.DownloadFile(planogram.PresignedUrl);

                        if (download.IsSuccessStatusCode)
                        {
                            // Write the file to disk
                            await System.IO.File.WriteAllBytesAsync(targetFile, download.Response);
                            // Files are written one at a time, awaited, so each is on disk before
                            // the next starts.
                            continue;
                        }

                        _logger.LogErrorWithSource($"Received status {download.StatusCode} downloading Planogram {planogram.Filename}", nameof(DownloadPlanograms));
                        // The first failed download stops the loop so the run is retried later as
                        // a whole.
                        return false;
                    }
                    catch (Exception writeError)
                    {
                        _logger.LogErrorWithSource(writeError, $"Error writing to Planogram {planogram.Filename}", nameof(DownloadPlanograms));
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogErrorWithSource(ex, $"Error opening planogram file {planogram.Filename}", nameof(DownloadPlanograms));
                    return false;
                }              
            }
            return true;
        }
        /// <summary>
        /// Appending the separator stops a sibling such as "planograms2" matching a root of
        /// "planograms"; the length check rejects the folder itself.
        /// </summary>
        private static bool IsInsideFolder(string folder, string file)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            string full = Path.GetFullPath(file);
            return full.StartsWith(root, StringComparison.Ordinal) && full.Length > root.Length;
        }

        /// <summary>
        /// Deletion failures are logged and swallowed so one locked file does not block the sync
        /// from completing.
        /// </summary>
        private void DeleteFile(string path, string file)
        {
            try
            {
                File.Delete(Path.Combine(path, file));
            }
            catch(Exception ex)
            {
                _logger.LogError(ex, "Unable to delete file " + file);
            }
        }

        private void CheckPlanogramPath(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }


        private class SelectedPlanogramInfo
        {
            public string Name { get; set; }
        }

        /// <summary>
        /// Saves planogram info to disk
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        private async Task<SavePlanogramInfoResponse> SaveSelectedPlanogramInfo(SelectedPlanogramInfo info)
        {
            SavePlanogramInfoResponse result = new SavePlanogramInfoResponse();
            string fileContents = JsonConvert.SerializeObject(info, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

            try
            {
                // Overwrites any previous selection; only the last saved name is kept.
                using (StreamWriter outputFile = new StreamWriter(Path.Combine(_planogramPath, SELECTED_PLANOGRAM_FILENAME)))
                {
                    await outputFile.WriteAsync(fileContents);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "PlanogramService.SavePlanogramInfo failed to write info " + fileContents + " to " + Path.Combine(_planogramPath, SELECTED_PLANOGRAM_FILENAME));
                result.StatusCode = HttpStatusCode.InternalServerError;
                result.Error = ex.Message;
            }

            return result;
        }

        private async Task<SelectedPlanogramInfo> GetSelectedPlanogramInfo()
        {
            // Returns an empty info, with a null Name, when the file is missing or unreadable.
            SelectedPlanogramInfo result = new SelectedPlanogramInfo();

            try
            {
                string selectedPlanogramFile = Path.Combine(_planogramPath, SELECTED_PLANOGRAM_FILENAME);

                if (File.Exists(selectedPlanogramFile))
                {                    
                    using (StreamReader sr = File.OpenText(selectedPlanogramFile))
                    {
                        var s = await sr.ReadToEndAsync();
                        result = JsonConvert.DeserializeObject<SelectedPlanogramInfo>(s);
                    }
                }
            }
            catch (Exception ex)
            { 
                _logger.LogError(ex, "Unable to load selected planogram.");
            }
            return result;
        }

        /// <summary>
        /// age is the time since the cache file was last written.
        /// </summary>
        private bool NeedsUpdate(TimeSpan age)
        {
            DateTime? tempLastSync;
            lock (_syncObject)
            {
                tempLastSync = _lastSync;
            }

            // If there hasn't been a sync, we need one
            if (!tempLastSync.HasValue)
            {
                return true;
            }

            // If it's after 5 PM, don't check
            if (DateTime.Now > DateTime.Today.AddHours(17))
                return false;

            // Otherwise, check the time
            DateTime targetUpdateTime = tempLastSync.Value.Date.AddHours(tempLastSync.Value.Hour).AddSeconds(_updatePeriod + _updateSeconds);
            
            // Both conditions must hold, so a recently rewritten cache also delays the refresh.
            if (DateTime.Now >= targetUpdateTime && age.TotalSeconds > _updatePeriod)
            {                
                return true;
            }

            return false;
        }

    }
}
