/*
 * Keeps the kiosk's welcome screen assets in step with the proxy and serves the ones active now.
 * RefreshIfNeeded, run by the scheduled job, first fetches asset metadata into the persistent
 * cache when the cache is missing or due. It then downloads listed files missing from the local
 * folder, deletes local files no longer listed, and marks the cache SyncComplete. Writing fresh
 * metadata resets that flag, which triggers the next file pass. GetActiveAssets reads the cache
 * and the folder and returns the assets live today, keeping the newest per name.
 */
using KioskClientService.API.App;
using KioskClientService.API.Services.App;
using KioskClientService.API.Services.Configuration;
using KioskClientService.API.Services.ProxyApi;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.WelcomeScreen
{
    public class WelcomeScreenAssetsService : IWelcomeScreenAssetsService
    {
        private readonly IProxyApi _proxyApi;
        private readonly IStoreService _storeService;
        private readonly IHttpService _httpService;
        private readonly ILogger<IWelcomeScreenAssetsService> _logger;
        private readonly IPersistentDataCacheService _persistentDataCacheService;
        private readonly string _welcomeScreenAssetPath;
        private readonly IOptionsSnapshotKioskConfiguration _kioskConfiguration;

        private const string CacheName = "WelcomeScreenAssets";
        private const string WelcomeScreenAssetFolder = "WelcomeScreenAssets";

        /// <summary>
        /// These fields are static, so the timing survives the scoped instances. The period is one
        /// hour, and _updateSeconds adds a random delay of 0 to 3299 seconds, picked once per
        /// process, so different processes check at different points in the hour.
        /// </summary>
        private static int _updatePeriod = (3600); // (1 hour)
        private static int _updateSeconds = new Random().Next(0, _updatePeriod - 300);
        /// <summary>
        /// Set only after a successful proxy reply; it is null after the process starts, which
        /// makes NeedsUpdate return true and forces a fetch on the first refresh.
        /// </summary>
        private static DateTime? _lastSync = null;

        public WelcomeScreenAssetsService(IProxyApi proxyApi,
            IStoreService storeService,
            IHttpService httpService,
            IPersistentDataCacheService cache,
            ILogger<IWelcomeScreenAssetsService> logger,
            IOptionsSnapshotKioskConfiguration kioskConfiguration)
        {
            _proxyApi = proxyApi;
            _storeService = storeService;
            _httpService = httpService;
            _persistentDataCacheService = cache;
            _logger = logger;
            _kioskConfiguration = kioskConfiguration;

            // Asset files live in a WelcomeScreenAssets folder under the store's data path, and
            // that folder is created on demand before each listing.
            _welcomeScreenAssetPath = Path.Combine(_storeService.DataPath, WelcomeScreenAssetFolder);
        }

        public async Task<GetWelcomeScreenAssetsResponse> GetActiveAssets()
        {
            try
            {
                // EnableAssetsSync is copied so callers can tell a disabled feature (OK with an
                // empty list) from a case with no active assets (NotFound).
                var result = new GetWelcomeScreenAssetsResponse
                {
                    EnableAssetsSync = _kioskConfiguration.MarketingWelcomeScreen.EnableAssetsSync
                };

                if (!result.EnableAssetsSync)
                {
                    return result;
                }

                var list = await GetValidWelcomeScreenAssets();

                // An asset is active from the midnight that starts its start day and through its
                // whole end day, because the parsed end date is midnight and is compared with
                // today's date.
                var activeAssets = list.Where(p => p.StartDate <= DateTime.Now && p.EndDate >= DateTime.Now.Date).ToList();

                // Each Name can have many assets based on activation date. Use only the recent one
                var uniqueAssets = activeAssets.GroupBy(p => p.Name.ToLower().Trim()).ToList();

                var sync = new List<WelcomeScreenAsset>();

                // Within each name group, the asset with the latest StartDate wins, so two active
                // files named promo that started on different days yield only the later one.
                uniqueAssets.ForEach(group => { sync.Add(group.OrderByDescending(p => p.StartDate).First()); });

                // No active assets, whether from an empty cache or from no matching files, is
                // reported as NotFound with an error text rather than as an empty OK.
                if (sync.Count <= 0)
                {
                    result.StatusCode = HttpStatusCode.NotFound;
                    result.Error = "No valid welcome screen assets found";

                    return result;
                }

                // Assets are sorted by Order ascending, so those without an order token (Order 0)
                // come first, and equal orders are sorted by latest StartDate.
                sync.OrderBy(a => a.Order).ThenByDescending(a => a.StartDate).ToList().ForEach(a =>
                {
                    result.WelcomeScreenAssets.Add(new GetWelcomeScreenAsset
                    {
                        Name = a.Name,
                        ProductGroupId = a.ProductGroupId,
                        FilePath = a.FilePath
                    });
                });

                return result;
            }
            catch (Exception ex)
            {
                // Any exception yields a 500 with the exception message, and EnableAssetsSync is
                // then left false.
                _logger.LogErrorWithSource(ex, "Exception occured");

                return new GetWelcomeScreenAssetsResponse
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    Error = ex.Message,
                };
            }
        }

        /// <summary>
        /// Returns parsed local files whose file name matches an entry in the cached metadata,
        /// ignoring case. Files that fail to parse, or that are on disk but not in the cache, are
        /// skipped, and the list is sorted by name and then by newest start.
        /// </summary>
        private async Task<List<WelcomeScreenAsset>> GetValidWelcomeScreenAssets()
        {
            var result = new List<WelcomeScreenAsset>();
            var syncInfo = await ReadCache();

            // An empty or missing cache returns early without touching the folder.
            if (syncInfo.WelcomeScreenAssets.Count == 0)
            {
                _logger.LogDebugWithSource("No welcome screen assets cache items found");

                return result;
            }

            CheckWelcomeScreenAssetPath(_welcomeScreenAssetPath);

            var currentFiles = Directory.GetFiles(_welcomeScreenAssetPath).ToList();

            foreach (var file in currentFiles)
            {
                var localWelcomeScreenAssets = WelcomeScreenAsset.LoadFromFile(file, _logger);

                if (localWelcomeScreenAssets != null)
                {
                    // Only use valid synced local files
                    var validWelcomeScreenAssets =
                         syncInfo.WelcomeScreenAssets.Where(a =>
                         a.Filename.Equals(localWelcomeScreenAssets.FileName,
                         StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();

                    if (validWelcomeScreenAssets != null)
                    {
                        result.Add(localWelcomeScreenAssets);
                    }
                }
            }

            return result.OrderBy(a => a.Name).ThenByDescending(a => a.StartDate).ToList();
        }

        /// <summary>
        /// Passes the cached LatestChange, which is DateTime.MinValue when no cache exists. An
        /// AlreadyReported reply leaves the cache untouched, and any other success replaces the
        /// cache whole.
        /// </summary>
        public async Task<SyncWelcomeScreenAssetsResponse> SyncAssets()
        {
            var result = new SyncWelcomeScreenAssetsResponse();

            if (!_kioskConfiguration.MarketingWelcomeScreen.EnableAssetsSync)
            {
                return result;
            }

            try
            {
                // Get last sync time
                var cache = await ReadCache();

                var syncResult = await _proxyApi.GetWelcomeScreenAssets(_storeService.KioskId, cache?.LatestChange);

                if (!syncResult.IsSuccessStatusCode)
                {
                    result.StatusCode = HttpStatusCode.InternalServerError;
                    result.Error = "Error retrieving welcome screen assets from proxy";
                    _logger.LogErrorWithSource(result.Error);
                    return result;
                }

                // Recorded for any successful reply, including AlreadyReported, so NeedsUpdate
                // waits for the next slot even when the cache record is not rewritten.
                _lastSync = DateTime.Now;

                if (syncResult.StatusCode == HttpStatusCode.AlreadyReported)
                {
                    _logger.LogInfoWithSource(
                        $"No new WelcomeScreenAsset data was returned for last change date {cache?.LatestChange}");
                    return result;
                }

                var syncAssets = syncResult.Response.WelcomeScreenAssets;

                // An empty list keeps the previous change date, so the cache is still written.
                var latestChange = syncAssets.Any() ? syncAssets.Max(p => p.LastUpdateUtc) : cache?.LatestChange ?? DateTime.MinValue;

                // The new record leaves SyncComplete false, so the next SyncFilesIfNeeded
                // downloads and deletes files to match this list; an empty list makes every local
                // file a deletion.
                cache = new WelcomeScreenAssetCache
                {
                    LatestChange = latestChange,
                    WelcomeScreenAssets = syncAssets
                };

                await WriteCache(cache);

                return result;
            }
            catch (Exception ex)
            {
                result.Error = "Error syncing welcome screen assets";
                result.StatusCode = HttpStatusCode.InternalServerError;
                _logger.LogErrorWithSource(ex, result.Error);
                return result;
            }
        }

        /// <summary>
        /// Brings the folder in line with the cached list once per metadata change. It returns
        /// early when SyncComplete is set; otherwise it downloads listed files missing locally and
        /// deletes unlisted local files.
        /// </summary>
        private async Task SyncFilesIfNeeded()
        {
            try
            {
                // With no cache record, ReadCache gives an empty list, so every local file is
                // deleted and an empty record is written as complete.
                var syncInfo = await ReadCache();

                if (syncInfo.SyncComplete)
                {
                    return;
                }

                CheckWelcomeScreenAssetPath(_welcomeScreenAssetPath);

                var info = new DirectoryInfo(_welcomeScreenAssetPath);

                List<FileInfo> localFiles = info.GetFiles().ToList();

                var serverWelcomeScreenAssets = syncInfo.WelcomeScreenAssets;

                // Files match by name only, ignoring case, so a listed file already on disk is not
                // downloaded again even if its LastUpdateUtc changed.
                var downloadList = serverWelcomeScreenAssets.Where(
                    p => !localFiles.Any(f => f.Name.ToUpper() == p.Filename.ToUpper())).ToList();

                // This query is evaluated lazily against the folder snapshot taken before
                // downloading, so files written in this pass are not in localFiles and are never
                // candidates for deletion.
                var deleteList = localFiles.Where(
                    f => !serverWelcomeScreenAssets.Any(p => p.Filename.ToUpper() == f.Name.ToUpper()));

                bool result = await DownloadWelcomeScreenAssets(downloadList, _welcomeScreenAssetPath);

                // Deletion and SyncComplete happen only when every download succeeds or is skipped
                // as invalid. On failure the flag stays false, and the next run retries while
                // skipping files already written.
                if (result)
                {
                    foreach (var file in deleteList)
                    {
                        _logger.LogInfoWithSource("Deleting WelcomeScreenAsset " + file.Name);

                        DeleteFile(_welcomeScreenAssetPath, file.Name);
                    }

                    syncInfo.SyncComplete = true;

                    await WriteCache(syncInfo);

                    return;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, leaving SyncComplete false so a later run
                // retries.
                _logger.LogErrorWithSource(ex, "Exception syncing WelcomeScreenAssets");
            }
        }

        /// <summary>
        /// Calls SyncAssets when no cache record exists, or when NeedsUpdate judges the record's
        /// age and the last fetch time as due.
        /// </summary>
        private async Task SyncAssetsIfNeeded()
        {
            var syncCache = await ReadCacheWrapper();

            if (syncCache == null || syncCache.Data == null)
            {
                _logger?.LogInfoWithSource("Cache is not set - refreshing");

                await SyncAssets();

                return;
            }

            // Age is measured from the cache record's write time, and an AlreadyReported reply
            // does not refresh that time.
            var age = (DateTime.Now - syncCache.Modified);

            if (NeedsUpdate(age))
            {
                _logger?.LogInfoWithSource($"Cache is from {syncCache.Modified} - refreshing");

                await SyncAssets();

                return;
            }
        }

        /// <summary>
        /// The metadata fetch runs before the file pass so that a new list, with SyncComplete
        /// reset, is reconciled in the same call.
        /// </summary>
        public async Task<SyncWelcomeScreenAssetsResponse> RefreshIfNeeded()
        {
            var result = new SyncWelcomeScreenAssetsResponse();

            if (!_kioskConfiguration.MarketingWelcomeScreen.EnableAssetsSync)
            {
                return result;
            }

            try
            {
                await SyncAssetsIfNeeded();

                await SyncFilesIfNeeded();

                return result;
            }
            catch (Exception ex)
            {
                result.Error = "Error running RefreshIfNeeded";
                result.StatusCode = HttpStatusCode.InternalServerError;
                _logger.LogErrorWithSource(ex, result.Error);
                return result;
            }
        }

        private async Task<PersistentDataWrapper<WelcomeScreenAssetCache>> ReadCacheWrapper()
        {
            return await _persistentDataCacheService.Read<WelcomeScreenAssetCache>(CacheName);
        }

        /// <summary>
        /// Never returns null; a missing record becomes an empty cache with LatestChange at
        /// DateTime.MinValue and SyncComplete false.
        /// </summary>
        private async Task<WelcomeScreenAssetCache> ReadCache()
        {
            var cacheWrapper = await ReadCacheWrapper();

            if (cacheWrapper == null || cacheWrapper.Data == null)
            {
                _logger?.LogInfoWithSource("Cache is not set, return empty cache");

                return new WelcomeScreenAssetCache();
            }

            return cacheWrapper.Data;
        }

        private async Task<bool> WriteCache(WelcomeScreenAssetCache cache)
        {
            var wroteCache = await _persistentDataCacheService.Write(cache, CacheName);

            if (!wroteCache)
            {
                _logger.LogInfoWithSource("Welcome screen asset cache could not be written");
            }

            return wroteCache;
        }

        /// <summary>
        /// Removing the record makes the next refresh fetch with DateTime.MinValue and then
        /// reconcile the folder against the list it receives.
        /// </summary>
        public bool DeleteCache()
        {
            return _persistentDataCacheService.Delete(CacheName);
        }

        /// <summary>
        /// Downloads each listed file from its presigned URL into the folder. It stops and returns
        /// false at the first failed request or write, and files written before that stay on disk.
        /// Entries whose name is blank or resolves outside the folder are logged and skipped, and a
        /// skip still counts as success.
        /// </summary>
        private async Task<bool> DownloadWelcomeScreenAssets(List<WelcomeScreenAssetInfo> downloadList, string path)
        {
            foreach (var WelcomeScreenAsset in downloadList)
            {
                try
                {
                    _logger.LogInfoWithSource("Downloading WelcomeScreenAsset " +
                        WelcomeScreenAsset.Filename);

                    var filePath = Path.Combine(path, WelcomeScreenAsset.Filename ?? string.Empty);

                    if (string.IsNullOrWhiteSpace(WelcomeScreenAsset.Filename) || !IsInsideFolder(path, filePath))
                    {
                        _logger.LogErrorWithSource("Invalid filename for WelcomeScreenAsset: " + WelcomeScreenAsset.Filename);
                        continue;
                    }

                    try
                    {
                        var result = await _httpService.DownloadFile(WelcomeScreenAsset.PresignedUrl);

                        if (result.IsSuccessStatusCode)
                        {
                            await File.WriteAllBytesAsync(filePath, result.Response);
                        }
                        else
                        {
                            _logger.LogErrorWithSource($"Received status {result.StatusCode} downloading WelcomeScreenAsset {WelcomeScreenAsset.Filename}");

                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.LogErrorWithSource(ex, "Error writing to WelcomeScreenAsset " + WelcomeScreenAsset.Filename);
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogErrorWithSource(ex, "Error opening WelcomeScreenAsset file " + WelcomeScreenAsset.Filename);

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Resolves both paths to full form and requires the file path to start, case-sensitively,
        /// with the folder plus a trailing separator. The separator stops a sibling such as
        /// WelcomeScreenAssetsOld from matching, and a name like ../x.jpg resolves outside and
        /// fails.
        /// </summary>
        private static bool IsInsideFolder(string folder, string filePath)
        {
            var root = Path.GetFullPath(folder);

            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }

            return Path.GetFullPath(filePath).StartsWith(root, StringComparison.Ordinal);
        }

        /// <summary>
        /// Failures are logged, not thrown, so one undeletable file does not stop the sync from
        /// being marked complete.
        /// </summary>
        private void DeleteFile(string path, string file)
        {
            try
            {
                File.Delete(Path.Combine(path, file));
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Unable to delete file " + file);
            }
        }

        private void CheckWelcomeScreenAssetPath(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        /// <summary>
        /// The sync is due when no fetch has happened in this process. Otherwise it is never due
        /// after 17:00 local time. Before 17:00 it is due only once the current time reaches the
        /// start of the last fetch's hour plus the period and the random delay, and the cache
        /// record is over an hour old.
        /// </summary>
        private bool NeedsUpdate(TimeSpan age)
        {
            // This check runs before the 17:00 cutoff, so the first refresh after a process start
            // fetches at any hour.
            if (!_lastSync.HasValue)
            {
                return true;
            }

            // Stop checking at 5pm
            var stopCheckingForAssets = DateTime.Today.AddHours(17);

            if (DateTime.Now > stopCheckingForAssets)
            {
                return false;
            }

            // Example: the last fetch was at 09:40 with a 3000 second delay, so 09:00 + 3600 s +
            // 3000 s = 10:50. With the record written at 09:40, the age condition is met from
            // 10:40, so the next fetch is due at 10:50.
            var cacheCheckTime = _lastSync.Value.Date.AddHours(_lastSync.Value.Hour).AddSeconds(_updatePeriod + _updateSeconds);

            if ((DateTime.Now >= cacheCheckTime) && age.TotalSeconds > _updatePeriod)
            {
                return true;
            }

            return false;
        }
    }
}
