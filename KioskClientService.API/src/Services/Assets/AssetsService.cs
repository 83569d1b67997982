/*
 * Keeps a local folder of downloaded image assets under the store's data path. Refresh first
 * deletes files that have gone unaccessed longer than the configured lifespan or that fail to load
 * as images. It then downloads each asset the start screens reference, unless a loadable image
 * already sits at its local path. Both phases build unstarted tasks, start them all on the thread
 * pool and wait for every one, counting true results for the log. Download targets come from each
 * asset's FullPath, which BuildLocalPaths fills from the URL's file name.
 */
using KioskClientService.API.App;
using KioskClientService.API.Services.Campaigns;
using KioskClientService.API.Services.Configuration;
using KioskClientService.API.Services.ProxyApi;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.Assets
{
    internal class AssetsService : IAssetsService
    {
        private const string AssetsFolder = "Assets";

        private readonly string _assetsFolderPath;
        private readonly ILogger<AssetsService> _logger;
        private readonly IStoreService _storeService;
        private readonly IAssetsConfiguration _configuration;
        private readonly IHttpService _httpService;

        public AssetsService(ILogger<AssetsService> logger,
            IStoreService storeService,
            IOptionsSnapshotKioskConfiguration kioskConfiguration,
            IHttpService httpService)
        {
            _logger = logger;
            _storeService = storeService;
            _configuration = kioskConfiguration.Assets;
            _httpService = httpService;

            // The folder is created here once per instance, so later file writes can assume it
            // exists.
            _assetsFolderPath = Path.Combine(_storeService.DataPath, AssetsFolder);

            if (!Directory.Exists(_assetsFolderPath))
            {
                _logger.LogInfoWithSource("Creating assets directory: " + _assetsFolderPath);
                Directory.CreateDirectory(_assetsFolderPath);
            }
        }

        public async Task<ApiBaseResponse> Refresh(IEnumerable<StartScreenDetails> startScreens)
        {
            _logger?.LogInfoWithSource("Started");
            try
            {
                // A kiosk id of zero stops the refresh before any file is deleted or downloaded
                // and reports a 500.
                if (_storeService.KioskId == 0)
                {
                    _logger?.LogErrorWithSource("KioskId is 0");
                    return new ApiBaseResponse()
                    {
                        StatusCode = HttpStatusCode.InternalServerError,
                        Error = "KioskId is 0"
                    };
                }

                // Cleanup runs before download, so a requested file removed as expired or broken
                // is fetched again in the same refresh.
                await PerformAssetCleanup();
                await DownloadAssets(startScreens);
                return new ApiBaseResponse()
                {
                    StatusCode = HttpStatusCode.OK
                };
            }
            catch (Exception exc)
            {
                // Exceptions from either phase become a 500 with a fixed message; the detail goes
                // only to the log.
                _logger.LogErrorWithSource(exc, "Exception refreshing assets");
                return new ApiBaseResponse()
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    Error = "Exception refreshing assets"
                };
            }
        }

        private async Task PerformAssetCleanup()
        {
            var directoryInfo = new DirectoryInfo(_assetsFolderPath);
            var files = directoryInfo.GetFiles();
            var count = files.Count();
            _logger.LogInfoWithSource($"Found {count} assets to check for cleanup");
            if (count > 0)
            {
                // Example: with LifespanDays of 7, any file last accessed more than seven days
                // before now is deleted.
                var threshold = DateTime.Now.AddDays(-1 * _configuration.LifespanDays);
                var tasks = new List<Task<bool>>();

                foreach (var file in files)
                {
                    tasks.Add(CheckAndDeleteAsset(file.FullName, threshold));
                }

                // The tasks are created unstarted, so they must be started here or WhenAll would
                // never finish.
                tasks.ForEach(t => t.Start());
                var results = await Task.WhenAll(tasks);
                _logger.LogInfoWithSource($"Cleaned up {results.Count(r => r)} assets");
            }
        }

        private Task<bool> CheckAndDeleteAsset(string file, DateTime threshold)
        {
            return new Task<bool>(() =>
            {
                try
                {
                    var info = new FileInfo(file);
                    // The expiry check comes first; a file young enough is then kept only if it
                    // still loads as an image.
                    if (info.LastAccessTime < threshold)
                    {
                        _logger.LogInfoWithSource("Deleting expired asset: " + file);
                        info.Delete();

                        return true;
                    }

                    if (IsNotAValidAlreadyDownloadedAsset(file))
                    {
                        _logger.LogInfoWithSource("Deleting invalid asset: " + file);
                        info.Delete();

                        return true;
                    }
                }
                catch (Exception exc)
                {
                    // A failure on one file is logged and counts as not deleted; it does not stop
                    // the other tasks.
                    _logger.LogErrorWithSource(exc, "Exception when checking/deleting asset " + file);
                }

                return false;
            });
        }

        private async Task DownloadAssets(IEnumerable<StartScreenDetails> startScreens)
        {
            // GetAssets drops null assets and duplicates before any download task is created.
            var requested = startScreens.GetAssets();
            if (requested.Any())
            {
                _logger.LogInfoWithSource($"found {requested.Count()} possible assets for download");
                var tasks = new List<Task<bool>>();

                foreach (var asset in requested)
                {
                    tasks.Add(CheckAndDownloadAsset(asset.Url, asset.FullPath));
                }

                tasks.ForEach(t => t.Start());
                var results = await Task.WhenAll(tasks);
                _logger.LogInfoWithSource($"downloaded {results.Count(r => r)} assets from cms");
            }
        }

        /// <summary>
        /// Returns false only when the file exists and System.Drawing can open it as an image; a
        /// missing file or any load error yields true. The image is disposed at once so the file is
        /// not held open.
        /// </summary>
        public bool IsNotAValidAlreadyDownloadedAsset(string file)
        {
            try
            {
                if (System.IO.File.Exists(file))
                {
                    using (var image = Image.FromFile(file))
                    {
                        return false; // a valid image file, no reason to download again.
                    }
                }
            }
            catch { }

            return true;
        }

        private Task<bool> CheckAndDownloadAsset(string url, string local)
        {
            return new Task<bool>(() =>
            {
                // The && skips the download whenever a valid image is already present; otherwise
                // the task's thread blocks on the download's result.
                return IsNotAValidAlreadyDownloadedAsset(local) && DownloadAsset(url, local).Result;
            });
        }

        private async Task<bool> DownloadAsset(string url, string local)
        {
            try
            {
                // An asset with no URL or no local path is skipped and counted as not downloaded.
                if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(local))
                {
                    _logger.LogErrorWithSource("Asset is invalid, skipping download");
                    return false;
                }

                _logger.LogInfoWithSource("Downloading asset: " + local);
                var response = await _httpService.DownloadFile(url);

                if (response.IsSuccessStatusCode)
                {
                    // Writes the downloaded bytes over any existing file at the local path.
                    await System.IO.File.WriteAllBytesAsync(local, response.Response);
                    _logger.LogInfoWithSource($"saved asset file: {local}, size: {response.Response.Length}");
                    return true;
                }
                else
                {
                    _logger.LogErrorWithSource($"Received status {response.StatusCode} downloading asset file: {local}");
                    return false;
                }
            }
            catch (Exception exc)
            {
                _logger.LogErrorWithSource(exc, "Error downloading asset: " + local);
                return false;
            }
        }

        public void BuildLocalPaths(IEnumerable<Asset> assets)
        {
            foreach (var asset in assets)
            {
                // Example: a URL ending in /media/logo.png?v=2 yields logo.png inside the assets
                // folder, since the query string is not part of LocalPath. URLs that end in the
                // same file name share one local file. A relative or malformed URL leaves FullPath
                // unchanged.
                if (Uri.TryCreate(asset.Url, UriKind.Absolute, out Uri uri))
                {
                    asset.FullPath = Path.Combine(_assetsFolderPath, Path.GetFileName(uri.LocalPath));
                }
                else
                {
                    _logger.LogErrorWithSource($"Invalid asset url: '{asset.Url}' for asset id: {asset.Id}!");
                }
            }
        }
    }
}
