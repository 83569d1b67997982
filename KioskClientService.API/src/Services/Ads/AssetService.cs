/*
 * Keeps a disk cache of ad creatives under DataPath\Ads\Assets. Cache asks the Vistar client for
 * this kiosk's assets across all display areas, converts them, and starts ManageAssets without
 * waiting for it. ManageAssets downloads each asset in turn and then purges stale entries. Each
 * asset is stored as a JSON metadata file plus a creative file, both named by asset id, and
 * GetAsset reads the JSON back. Every path is checked to lie inside the asset folder before it is
 * read or written.
 */
using System;
using Newtonsoft.Json;
using KioskClientService.API.Vistar;
using Microsoft.Extensions.Logging;
using KioskClientService.API.Services.Configuration;
using System.IO;
using System.Net;
using KioskClientService.API.App;
using KioskClientService.API.Models;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using KioskClientService.API.Ads;

namespace KioskClientService.API.Services.Ads
{
    public class AssetService : IAssetService
    {
        private ILogger<AssetService> _logger;
        private IOptionsSnapshotKioskConfiguration _kioskConfigiuration;
        private IVistarAPIClient _vistarAPI;
        private IStoreService _storeService;
        private IHttpService _httpService;
        private IAnalyticsService _analytics;

        /// <summary>
        /// Read once in the constructor, so later configuration changes do not affect this
        /// instance.
        /// </summary>
        private bool _adsActive;
        /// <summary>
        /// Asset files older than this many days become candidates for deletion by PurgeOldAssets.
        /// </summary>
        private const int CacheDaysToKeep = 14;

        /// <summary>
        /// Filled the first time AssetPath is read.
        /// </summary>
        private string _assetPath;

        public AssetService(
            IOptionsSnapshotKioskConfiguration kioskConfigiuration,
            ILogger<AssetService> logger,
            IVistarAPIClient vistarAPI,
            IStoreService storeService,
            IHttpService httpService,
            IAnalyticsService analytics)
        {
            _logger = logger;
            _kioskConfigiuration = kioskConfigiuration;
            _vistarAPI = vistarAPI;
            _storeService = storeService;
            _httpService = httpService;
            _analytics = analytics;

            _adsActive = _kioskConfigiuration.KioskClientAds.AdsActive;
        }

        public async Task<CacheResponse> Cache()
        {
            if (!_adsActive)
            {
                // With ads off, Cache returns 503 and never calls Vistar.
                return new CacheResponse { StatusCode = HttpStatusCode.ServiceUnavailable };
            }

            var request = new GetAssetsRequest(_storeService.KioskId, DisplayArea.GetAllDisplayAreas.ToVistar());
            var response = await _vistarAPI.GetAssets(request.KioskId, request.DisplayAreas);
            var r = new CacheResponse();
            response.CopyTo(r);
            r.ResponseTime = response.ResponseTime;

            if (response.IsSuccessStatusCode)
            {
                var vistarResponse = response.Response.asset;
                // A successful call can still carry no asset list; then nothing is downloaded and
                // AssetCacheCount keeps its default.
                if (vistarResponse == null)
                {
                    _logger.LogInfoWithSource("GetAssets response did not contain any assets");
                    return r;
                }

                var assets = vistarResponse.ToAssets();
                var list = assets.Select(a => (BaseAsset)a).ToList();
                // Not awaited, so Cache returns while downloads and purging continue.
                // AssetCacheCount is the number of assets received, not the number saved.
                _ = ManageAssets(list);
                r.AssetCacheCount = assets.Count;
            }
            else
            {
                _logger.LogErrorWithSource("did not return success");
            }

            return r;
        }

        public Asset GetAsset(string assetId)
        {
            _logger?.LogInformation("AssetService.GetAsset");
            Asset asset = null;
            var assetFilePath = GetAssetFilePath(assetId);
            // Returns null when the file is missing or its path resolves outside the asset folder.
            if (IsInAssetPath(assetFilePath) && File.Exists(assetFilePath))
            {
                var jsonFile = File.ReadAllText(assetFilePath);
                asset = JsonConvert.DeserializeObject<Asset>(jsonFile);
            }

            return asset;
        }

        /// <summary>
        /// Downloads run one at a time. A failure is logged and does not stop the rest, and the
        /// purge still runs afterwards. The method returns true whatever happens.
        /// </summary>
        public async Task<bool> ManageAssets(List<BaseAsset> list)
        {
            foreach (var a in list)
            {
                try
                {
                    await DownloadAsset(a);
                }
                catch (Exception e)
                {
                    _logger?.LogErrorWithSource("Unable to download asset " + a.AssetId + " : " + e.Message);
                }
            }
            PurgeOldAssets(list);
            return true;
        }

        public void PurgeOldAssets(List<BaseAsset> currentAssets)
        {
            _logger?.LogInfoWithSource("Checking for old assets to purge.");
            var assetDirectory = new DirectoryInfo(AssetPath);

            // The cutoff is today's date at midnight minus 14 days. A run on the 20th of a month
            // therefore selects metadata files last written before the start of the 6th.
            var oldFiles = assetDirectory.GetFiles("*.json")
                .Where(f => f.LastWriteTime < DateTime.Now.Date.AddDays(-CacheDaysToKeep));

            foreach (FileInfo file in oldFiles)
            {
                var fn = file.Name;
                var assetId = Asset.GetAssetIdFromFileName(fn);
                // An asset in the current list is kept however old its file is; the match is an
                // exact, case-sensitive comparison of ids.
                var found = currentAssets.Any(a => a.AssetId == assetId);
                if (found)
                {
                    _logger?.LogInfoWithSource($"Asset id {assetId} is {(DateTime.Now.Date - file.LastWriteTime.Date).Days} days old.  In current, not deleting.");
                    continue;
                }

                _logger?.LogInfoWithSource($"Asset id {assetId} is {(DateTime.Now.Date - file.LastWriteTime.Date).Days} days old.  Deleting the asset files.");
                // Delete the json and the creative
                foreach (var f in assetDirectory.EnumerateFiles($"{assetId}.*"))
                {
                    try
                    {
                        f.Delete();
                    }
                    catch (Exception e)
                    {
                        _logger?.LogErrorWithSource("Unable delete file " + f.Name + " : " + e.Message);
                    }
                }
            }
        }

        public async Task<bool> DownloadAsset(BaseAsset asset)
        {
            string assetFilePath;
            string creativeFilePath;

            _logger?.LogInfoWithSource("downloading " + asset.AssetUrl);
            assetFilePath = GetAssetFilePath(asset);
            creativeFilePath = GetAssetCreativeFilePath(asset);

            // Both paths are checked, because each is built from the id and the creative path also
            // depends on the MIME type.
            if (!IsInAssetPath(assetFilePath) || !IsInAssetPath(creativeFilePath))
            {
                _logger?.LogInfoWithSource("asset file name is not within the asset folder, skipping download");
                return false;
            }

            // The download is skipped only when both files exist; if either is missing, both are
            // fetched and rewritten.
            if (File.Exists(assetFilePath) && File.Exists(creativeFilePath))
            {
                _logger?.LogInfoWithSource("asset already exists, skipping download");
                return true;
            }

            var response = await _httpService.DownloadFile(asset.AssetUrl);
            // An empty body counts as a failure, so no files are written for it.
            if (!response.IsSuccessStatusCode || response.ResponseLength == 0)
            {
                _logger?.LogInfoWithSource("download failed");
                return false;
            }

            _analytics.DownloadAsset(response);

            var json = JsonConvert.SerializeObject(asset,
                Formatting.Indented,
                new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                });

            // The metadata is written before the creative. If the creative write fails, the
            // existence check above does not pass, so the next run downloads the asset again. Null
            // fields are left out of the JSON.
            await File.WriteAllTextAsync(assetFilePath, json);
            await File.WriteAllBytesAsync(creativeFilePath, response.Response);
            return true;
        }

        private string GetAssetFilePath(BaseAsset asset)
        {
            return Path.Combine(AssetPath, asset.GetAssetFileName());
        }

        private string GetAssetFilePath(string assetId)
        {
            return Path.Combine(AssetPath, Asset.GetAssetFileName(assetId));
        }

        public string GetAssetCreativeFilePath(BaseAsset asset)
        {
            return Path.Combine(AssetPath, asset.GetAssetCreativeFileName());
        }

        private bool IsInAssetPath(string filePath)
        {
            // A separator is appended so that a sibling folder such as "...\Assets2" does not
            // match the prefix "...\Assets". The comparison ignores case.
            var basePath = AssetPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(filePath).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        private string AssetPath
        {
            get
            {
                // Resolved to a full path and created on first use; CreateDirectory does nothing
                // if the folder already exists.
                if (string.IsNullOrWhiteSpace(_assetPath))
                {
                    var d = Path.Combine(_storeService.DataPath, @"Ads\Assets");
                    _assetPath = Path.GetFullPath(d);
                    Directory.CreateDirectory(_assetPath);
                }

                return _assetPath;
            }
        }
    }
}
