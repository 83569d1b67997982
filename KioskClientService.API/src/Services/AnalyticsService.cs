/*
 * Records kiosk client events and ad-server analytics, and turns the analytics into daily
 * summaries that are posted upstream. Service events go straight to the kiosk data service client,
 * and can also be saved to, loaded from and purged from one JSON file per event type on disk. Each
 * Vistar call or timeout is instead queued per analytics type. The queued work appends the record
 * to that type's daily JSON array file, closes and moves earlier days' files into Pending, then
 * aggregates and posts every pending file. Files end up in Complete or Error depending on the
 * post.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using KioskClientService.API.Ads;
using KioskClientService.API.App;
using KioskClientService.API.Models;
using KioskClientService.API.Services.Ads;
using KioskClientService.API.Services.Analytics;
using KioskClientService.API.Services.Analytics.KioskDataService;
using KioskClientService.API.Services.Analytics.Vistar;
using KioskClientService.API.Services.Analytics.Vistar.Request;
using KioskClientService.API.Services.Analytics.Vistar.Summaries;
using KioskClientService.API.Services.Configuration;
using KioskClientService.API.Vistar;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace KioskClientService.API.Services
{
    /// <summary>
    /// All analytics files live under the store's data path in Analytics/{type}. The open day file
    /// sits at that level, with Pending, Complete and Error subfolders beside it.
    /// </summary>
    public class AnalyticsService : IAnalyticsService
    {
        private readonly Guid _clientSessionId = Guid.NewGuid();
        private readonly ILogger<AnalyticsService> _logger;
        private readonly IAdServerAnalyticsClient _adServerClient;
        private readonly IKioskDataServiceClient _kdsClient;
        private readonly IStoreService _store;
        private readonly IAnalyticsQueue _queue;
        private readonly IKioskConfiguration _kioskConfiguration;

        /// <summary>
        /// The configuration is read each time HandleAnalytics runs, so the AdAnalyticsActive
        /// switch is checked per record rather than fixed at construction.
        /// </summary>
        public AnalyticsService(IOptionsSnapshotKioskConfiguration optionsSnapshotKioskConfiguration, ILogger<AnalyticsService> logger, IStoreService store, IAdServerAnalyticsClient adServerClient, IKioskDataServiceClient kdsClient, IAnalyticsQueue queue)
        {
            _logger = logger;
            _adServerClient = adServerClient;
            _kdsClient = kdsClient;
            _store = store;
            _queue = queue;
            _kioskConfiguration = optionsSnapshotKioskConfiguration;
        }

        /// <summary>
        /// Posts the event directly to the kiosk data service. It bypasses the analytics queue, the
        /// disk files and the AdAnalyticsActive switch. Failures are only logged and never reach
        /// the caller.
        /// </summary>
        public async Task ServiceEvent(KioskClientEvent eventType, DateTime? eventTime)
        {
            _logger.LogInfoWithSource($"AnalyticsService.{eventType}");
            try
            {
                var request = new KioskClientEventRequest(_store.KioskId, eventType, eventTime);
                await _kdsClient.PostKioskClientEvent(request);
            }
            catch (Exception ex)
            {
                _logger.LogErrorWithSource($"AnalyticsService.{eventType} - unhandled exception occurred. {ex}");
            }
        }

        /// <summary>
        /// Builds one get-ad record from the HTTP response. Success here follows
        /// IsSuccessStatusCode, so any 2xx counts as success.
        /// </summary>
        public async Task VistarGetAd(AdLocation adLocation, APIResponse<VistarGetAdResponse> getAdResponse)
        {
            _logger.LogInfoWithSource("AnalyticsService.VistarGetAd");
            try
            {
                var analyticsRequest = new GetAdAnalyticsRequest
                {
                    KioskId = _store.KioskId,
                    StatusCode = getAdResponse.StatusCode,
                    ResponseTime = getAdResponse.ResponseTime,
                    AdLocation = adLocation,
                    Success = getAdResponse.IsSuccessStatusCode
                };

                await HandleAnalytics(AnalyticsType.VistarGetAd, analyticsRequest);
            }
            catch (Exception e)
            {
                _logger.LogErrorWithSource($"AnlyticsService.VistarGetAd - unhandled exception occurred. {e}");
            }
        }

        /// <summary>
        /// Success is true only for exactly HTTP 200. When no cached ad is passed, the record's
        /// location falls back to AdLocation.Unknown.
        /// </summary>
        public async Task VistarProofOfPlay(ProofOfPlayRequest proofOfPlayRequest, ProofOfPlayResponse proofOfPlayResponse, CachedAdvertisement ad = null)
        {
            _logger.LogInfoWithSource("AnalyticsService.VistarProofOfPlay");
            try
            {
                var analyticsRequest = new ProofOfPlayAnalyticsRequest
                {
                    KioskId = _store.KioskId,
                    StatusCode = proofOfPlayResponse.StatusCode,
                    ResponseTime = proofOfPlayResponse.ResponseTime,
                    DisplayedMilliseconds = proofOfPlayRequest.DisplayedMilliseconds,
                    DisplayedTime = proofOfPlayRequest.DisplayedTime,
                    Success = proofOfPlayResponse.StatusCode == HttpStatusCode.OK,
                    AdLocation = ad?.AdLocation ?? AdLocation.Unknown
                };

                await HandleAnalytics(AnalyticsType.VistarProofOfPlay, analyticsRequest);
            }
            catch (Exception e)
            {
                _logger.LogErrorWithSource($"AnalyticsService.VistarProofOfPlay - unhandled exception occurred. {e}");
            }
        }

        /// <summary>
        /// Requested stays null when ad is null. The expire summary reads it with
        /// GetValueOrDefault, so a null counts as not requested.
        /// </summary>
        public async Task VistarExpire(VistarExpirationRequest expireRequest, ExpireResponse expireResponse, CachedAdvertisement ad, AdExpirationSource adExpirationSource)
        {
            _logger.LogInfoWithSource("AnalyticsService.VistarExpire");
            try
            {
                var analyticsRequest = new ExpireAnalyticsRequest
                {
                    KioskId = _store.KioskId,
                    StatusCode = expireResponse.StatusCode,
                    ResponseTime = expireResponse.ResponseTime,
                    Requested = ad?.Requested,
                    AdLocation = ad?.AdLocation ?? AdLocation.Unknown,
                    AdExpirationSource = adExpirationSource,
                    Success = expireResponse.StatusCode == HttpStatusCode.OK
                };

                await HandleAnalytics(AnalyticsType.VistarExpire, analyticsRequest);
            }
            catch (Exception e)
            {
                _logger.LogErrorWithSource($"AnalyticsService.VistarExpire - unhandled exception occurred. {e}");
            }
        }

        /// <summary>
        /// The record carries the number of assets the cache response reports, which later feeds
        /// the median, max and min in the cache summary.
        /// </summary>
        public async Task VistarCache(GetAssetsRequest getAssetsRequest, CacheResponse cacheResponse)
        {
            try
            {
                _logger.LogInfoWithSource("AnalyticsService.VistarCache");
                var analyticsRequest = new CacheAnalyticsRequest
                {
                    KioskId = _store.KioskId,
                    StatusCode = cacheResponse.StatusCode,
                    ResponseTime = cacheResponse.ResponseTime,
                    AssetsCached = cacheResponse.AssetCacheCount,
                    Success = cacheResponse.StatusCode == HttpStatusCode.OK
                };

                await HandleAnalytics(AnalyticsType.VistarCache, analyticsRequest);
            }
            catch (Exception e)
            {
                _logger.LogErrorWithSource($"AnalyticsService.Cache - unhandled exception occurred. {e}");
            }
        }

        /// <summary>
        /// Both BytesDownloaded and ResponseLength take the response length, so the two fields
        /// always hold the same value.
        /// </summary>
        public async Task DownloadAsset(APIResponse<byte[]> downloadAssetResponse)
        {
            _logger.LogInfoWithSource("AnalyticsService.DownloadAsset");
            try
            {
                var analyticsRequest = new DownloadAssetAnalyticsRequest
                {
                    KioskId = _store.KioskId,
                    BytesDownloaded = downloadAssetResponse.ResponseLength,
                    ResponseTime = downloadAssetResponse.ResponseTime,
                    ResponseLength = downloadAssetResponse.ResponseLength,
                    StatusCode = downloadAssetResponse.StatusCode,
                    Success = downloadAssetResponse.IsSuccessStatusCode
                };

                await HandleAnalytics(AnalyticsType.VistarDownloadAsset, analyticsRequest);
            }
            catch (Exception e)
            {
                _logger.LogErrorWithSource($"AnalyticsService.DownloadAsset - unhandled exception occurred. {e}");
            }
        }

        /// <summary>
        /// The timeout event is stored as given, with no HTTP fields. Its summary therefore uses
        /// only the base counts, not response times or success rates.
        /// </summary>
        public async Task GetAdTimeoutEvent(GetAdTimeoutEvent timeoutEvent)
        {
            _logger.LogInfoWithSource("");
            try
            {
                await HandleAnalytics(AnalyticsType.GetAdTimeoutEvent, timeoutEvent);
            }
            catch (Exception e)
            {
                _logger.LogErrorWithSource(e, "unhandled exception occurred.");
            }
        }

        /// <summary>
        /// Deletes every .json file anywhere under Analytics whose last write is more than age ago.
        /// This covers open, Pending, Complete and Error files and saved service events alike. For
        /// example, with age of 7 days, a file last written 8 days ago is removed.
        /// </summary>
        public void PurgeOldAnalytics(TimeSpan age)
        {
            _logger.LogInfoWithSource($"AnalyticsService.PurgeOldAnalytics - purging files older than {DateTime.Now - age}");
            try
            {
                var analyticsPath = Path.Combine(_store.DataPath, "Analytics");
                // The Where is evaluated lazily inside the foreach, and DateTime.Now is read again
                // for each file.
                IEnumerable<string> filesToDelete = Directory
                    .GetFiles(analyticsPath, "*.json", SearchOption.AllDirectories)
                    .Where(file => DateTime.Now - File.GetLastWriteTime(file) > age);
                // The loop sits inside the try, so the first failing delete ends the loop. The
                // remaining files wait for the next call.
                foreach (string fileToDelete in filesToDelete)
                {
                    File.Delete(fileToDelete);
                }
            }
            catch (Exception e)
            {
                _logger.LogErrorWithSource($"AnalyticsService.PurgeOldAnalytics - unhandled exception occurred. {e}");
            }
        }

        /// <summary>
        /// Removes the whole ServiceEvent folder recursively, including every saved event file, and
        /// does nothing if the folder is absent.
        /// </summary>
        public void PurgeServiceEvents()
        {
            _logger.LogInfoWithSource("purging saved service events");
            try
            {
                var serviceEventsPath = Path.Combine(_store.DataPath, "Analytics", AnalyticsType.ServiceEvent.ToString());
                if (Directory.Exists(serviceEventsPath))
                {
                    Directory.Delete(serviceEventsPath, true);
                }
            }
            catch (Exception e)
            {
                _logger.LogErrorWithSource($"unhandled exception occurred. {e}");
            }
        }

        /// <summary>
        /// Keeps one file per event type, named {EventType}.json. A later save for the same type
        /// overwrites the earlier one, so only the latest event of each type is kept.
        /// </summary>
        public void SaveServiceEvent(ServiceEvent serviceEvent)
        {
            try
            {
                var eventJson = serviceEvent.ToJson();
                _logger.LogInfoWithSource($"saving event {eventJson}");
                var serviceEventPath = Path.Combine(_store.DataPath, "Analytics", AnalyticsType.ServiceEvent.ToString());
                // CreateDirectory does nothing when the folder already exists, so calling it on
                // every save is harmless.
                Directory.CreateDirectory(serviceEventPath);

                var filePath = Path.Combine(serviceEventPath, $"{serviceEvent.EventType}.json");
                File.WriteAllText(filePath, eventJson);
            }
            catch (Exception e)
            {
                _logger.LogErrorWithSource($"unhandled exception occurred. {e}");
            }
        }

        /// <summary>
        /// Reads back the file written by SaveServiceEvent for the given type. It returns null when
        /// the file is missing, blank or whitespace, or when reading or deserializing throws.
        /// </summary>
        public ServiceEvent LoadServiceEvent(KioskClientEvent eventType)
        {
            try
            {
                _logger.LogInfoWithSource($"loading {eventType} event");
                var serviceEventPath = Path.Combine(_store.DataPath, "Analytics", AnalyticsType.ServiceEvent.ToString(), $"{eventType}.json");
                string serviceEventContent = null;
                if (File.Exists(serviceEventPath))
                {
                    serviceEventContent = File.ReadAllText(serviceEventPath);
                }

                if (!string.IsNullOrWhiteSpace(serviceEventContent))
                {
                    return JsonConvert.DeserializeObject<ServiceEvent>(serviceEventContent);
                }
            }
            catch (Exception e)
            {
                _logger.LogErrorWithSource($"error while loading {eventType} event. {e}");
            }

            return null;
        }

        /// <summary>
        /// The closure runs inside the queue under this type. The order of work in it matters: the
        /// day file is written first, older files are moved into Pending next, and every Pending
        /// file is sent last. A file is therefore only sent after its day has been closed.
        /// </summary>
        private async Task HandleAnalytics(AnalyticsType type, object analyticsObject)
        {
            if (_kioskConfiguration.KioskClientAds.AdAnalyticsActive)
            {
                await _queue.Enqueue(type, async () =>
                {
                    // All three subfolders are created on each run, because the later moves into
                    // Pending, Complete and Error assume they exist.
                    var path = Path.GetFullPath(Path.Combine(_store.DataPath, $"Analytics/{type.ToString()}"));
                    Directory.CreateDirectory(Path.Combine(path, "Complete"));
                    Directory.CreateDirectory(Path.Combine(path, "Error"));
                    var pendingPath = Directory.CreateDirectory(Path.Combine(path, "Pending"));

                    // The file name is {type}-{yyyyMMdd}.json from the local clock. All records of
                    // one type on one local day go into the same file.
                    var filePath = FilePath(path, type, DateTime.Now);
                    _logger.LogInfoWithSource($"Analytics.HandleAnalytics - writing {type.ToString()} analytics to {filePath}: {analyticsObject.ToJson()}");
                    try
                    {
                        // A missing day file means this is the first record of a new day for this
                        // type. Any files still sitting at the type level are earlier days' open
                        // arrays, and they are closed before the new file starts.
                        if (!File.Exists(filePath))
                        {
                            // GetFiles is not recursive. It lists only the files directly in the
                            // type folder, never those in Pending, Complete or Error.
                            var files = Directory.GetFiles(Directory.GetParent(filePath).FullName).ToList();
                            // The completions run at once; each works on a different file and
                            // moves it into Pending.
                            await Task.WhenAll(files.Select(p => CompleteAnalyticsFile(p, type)));
                            // The new file opens a JSON array with the first record and no closing
                            // bracket. CompleteAnalyticsFile adds the ']' later.
                            using (var file = File.AppendText(filePath))
                                await file.WriteAsync($"[{JsonConvert.SerializeObject(analyticsObject)}");
                        }
                        else
                        {
                            // Later records that day are appended with a leading comma, so the
                            // file holds '[a,b,c' until it is closed.
                            using (var file = File.AppendText(filePath))
                                await file.WriteAsync($",{JsonConvert.SerializeObject(analyticsObject)}");
                        }
                    }
                    catch (Exception e)
                    {
                        // A failed write is only logged. The send loop below still runs for
                        // whatever is already in Pending.
                        _logger.LogErrorWithSource($"Analytics.HandleAnalytics - error while writing analytics for {filePath}. {e}");
                    }

                    // Pending can hold files from earlier runs whose sends failed with
                    // UnauthorizedAccessException. Those are retried here along with newly closed
                    // ones.
                    var pendingAnalytics = Directory.GetFiles(pendingPath.FullName).ToList();
                    foreach (var analyticsFile in pendingAnalytics)
                    {
                        await SendAnalytics(analyticsFile, type);
                    }
                });
            }
            else
            {
                _logger.LogInfoWithSource($"Analytics type {type} not processed because AdAnalyticsActive configuration is turned off");
            }
        }

        /// <summary>
        /// Closes an open day file by appending ']' and moves it into the Pending folder beside it.
        /// A file that no longer exists is skipped, and errors are only logged.
        /// </summary>
        private async Task CompleteAnalyticsFile(string filePath, AnalyticsType type)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    // The file sits directly in the type folder, so its parent plus Pending is
                    // that type's Pending folder.
                    var pendingPath = Path.Combine(Directory.GetParent(filePath).FullName, "Pending");
                    using (var file = File.AppendText(filePath))
                        await file.WriteAsync(']');

                    _logger.LogInfoWithSource($"Analytics.CompleteAnalyticsFile - moving {Path.GetFileName(filePath)} to {pendingPath}");
                    File.Move(filePath, Path.Combine(pendingPath, Path.GetFileName(filePath)));
                }
            }
            catch (Exception e)
            {
                _logger.LogErrorWithSource($"Analytics.CompleteAnalyticsFile - error completing file at {filePath}. {e}");
            }
        }

        /// <summary>
        /// Aggregates one closed file into a summary, posts it to the ad server, and moves the file
        /// according to the result.
        /// </summary>
        private async Task SendAnalytics(string filePath, AnalyticsType type)
        {
            if (!File.Exists(filePath))
            {
                return;
            }

            try
            {
                _logger.LogInfoWithSource($"Analytics.SendAnalytics: Sending {Path.GetFileName(filePath)}");
                APIResponse<AnalyticsResponse> response = null;
                // Each type has its own aggregator and endpoint. For a type without a case,
                // response stays null and the file is moved to Error.
                switch (type)
                {
                    case AnalyticsType.VistarGetAd:
                        var getAdSummary = AggregateVistarGetAd(filePath);
                        response = await _adServerClient.PostGetAdAnalytics(getAdSummary);
                        break;
                    case AnalyticsType.VistarProofOfPlay:
                        var proofOfPlaySummary = AggregateVistarProofOfPlay(filePath);
                        response = await _adServerClient.PostProofOfPlayAnalytics(proofOfPlaySummary);
                        break;
                    case AnalyticsType.VistarExpire:
                        var expireSummary = AggregateVistarExpire(filePath);
                        response = await _adServerClient.PostExpireAnalytics(expireSummary);
                        break;
                    case AnalyticsType.VistarCache:
                        var cacheSummary = AggregateVistarCache(filePath);
                        response = await _adServerClient.PostCacheAnalytics(cacheSummary);
                        break;
                    case AnalyticsType.VistarDownloadAsset:
                        var downloadAssetSummary = AggregateVistarDownloadAsset(filePath);
                        response = await _adServerClient.PostDownloadAssetAnalytics(downloadAssetSummary);
                        break;
                    case AnalyticsType.GetAdTimeoutEvent:
                        var timeoutEvent = AggregateGetAdTimeoutEvent(filePath);
                        response = await _adServerClient.PostGetAdTimeoutEventAnalytics(timeoutEvent);
                        break;
                    default:
                        _logger.LogInfoWithSource($"Analytics.SendAnalytics: Aggregation for analytics type {type} not implemented.");
                        break;
                }

                // Only a non-null response with a success status counts as delivered. Any other
                // result sends the file to Error with the response content in the message.
                if (response != null && response.IsSuccessStatusCode)
                {
                    // The file is in Pending, so its parent's parent is the type folder, and its
                    // Complete subfolder is the destination.
                    File.Move(filePath, Path.Combine(Directory.GetParent(filePath).Parent.FullName, $"Complete/{Path.GetFileName(filePath)}"));
                }
                else
                {
                    MoveToErrorFolder(filePath, new Exception($"Analytics.SendAnalytics: An error occurred. {response?.ResponseContent}"));
                }
            }
            catch (UnauthorizedAccessException eUnauthorized)
            {
                _logger.LogErrorWithSource($"Analytics.SendAnalytics: Error for {Path.GetFileName(filePath)}. {eUnauthorized}");
            }
            catch (Exception e)
            {
                MoveToErrorFolder(filePath, e);
            }
        }

        /// <summary>
        /// Moves the file into the Error folder of its type, then logs the given error. If the move
        /// itself throws, only that exception is logged.
        /// </summary>
        private void MoveToErrorFolder(string filePath, Exception error)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    File.Move(filePath, Path.Combine(Directory.GetParent(filePath).Parent.FullName, $"Error/{Path.GetFileName(filePath)}"));
                }

                _logger.LogErrorWithSource($"Analytics.SendAnalytics: Error for {Path.GetFileName(filePath)}. {error}");
            }
            catch (Exception e)
            {
                _logger.LogError($"Analytics.MoveToErrorFolder: Error for {Path.GetFileName(filePath)}. {e}");
            }
        }

        /// <summary>
        /// Groups records by ad location to build per-location median and max response times and
        /// success rates, keyed by the location name. The overall HTTP figures are added
        /// afterwards.
        /// </summary>
        private VistarGetAdSummary AggregateVistarGetAd(string filePath)
        {
            List<GetAdAnalyticsRequest> data = FileToList<GetAdAnalyticsRequest>(filePath);
            List<IGrouping<AdLocation, GetAdAnalyticsRequest>> locationGroups = data.GroupBy(d => d.AdLocation).ToList();
            var summary = new VistarGetAdSummary
            {
                Type = AnalyticsType.VistarGetAd,
                MedianResponseTimeByLocation = locationGroups.ToDictionary(group => group.Key.ToString(), group => group.Median(d => d.ResponseTime)),
                MaxResponseTimeByLocation = locationGroups.ToDictionary(group => group.Key.ToString(), group => group.Max(d => d.ResponseTime)),
                SuccessRateByLocation = locationGroups.ToDictionary(group => group.Key.ToString(), group => Rate(group.Count(d => d.Success), group.Count()))
            };
            AggregateHttpSummary(data, summary);
            return summary;
        }

        /// <summary>
        /// Adds displayed-duration statistics over all records to the same per-location response
        /// figures used for get-ad.
        /// </summary>
        private VistarProofOfPlaySummary AggregateVistarProofOfPlay(string filePath)
        {
            List<ProofOfPlayAnalyticsRequest> data = FileToList<ProofOfPlayAnalyticsRequest>(filePath);
            List<IGrouping<AdLocation, ProofOfPlayAnalyticsRequest>> locationGroups = data.GroupBy(d => d.AdLocation).ToList();
            var summary = new VistarProofOfPlaySummary
            {
                Type = AnalyticsType.VistarProofOfPlay,
                MedianDisplayedDuration = data.Median(d => (int?)d.DisplayedMilliseconds),
                MaxDisplayedDuration = data.Max(d => d.DisplayedMilliseconds),
                MinDisplayedDuration = data.Min(d => d.DisplayedMilliseconds),
                MedianResponseTimeByLocation = locationGroups.ToDictionary(group => group.Key.ToString(), group => group.Median(d => d.ResponseTime)),
                MaxResponseTimeByLocation = locationGroups.ToDictionary(group => group.Key.ToString(), group => group.Max(d => d.ResponseTime)),
                SuccessRateByLocation = locationGroups.ToDictionary(group => group.Key.ToString(), group => Rate(group.Count(d => d.Success), group.Count()))
            };
            AggregateHttpSummary(data, summary);
            return summary;
        }

        /// <summary>
        /// ExpireHealth is the share of client-service expirations whose Requested flag is true.
        /// For example, 5 such expirations with 4 requested give 0.8. With no client-service
        /// expirations, Rate returns null.
        /// </summary>
        private VistarExpireSummary AggregateVistarExpire(string filePath)
        {
            var data = FileToList<ExpireAnalyticsRequest>(filePath);
            var locationGroups = data.GroupBy(d => d.AdLocation).ToList();
            var expiredByClientService = data.Where(d => d.AdExpirationSource == AdExpirationSource.ClientService).ToList();
            var summary = new VistarExpireSummary
            {
                Type = AnalyticsType.VistarExpire,
                ExpiredByServiceCount = expiredByClientService.Count,
                ExpireHealth = Rate(expiredByClientService.Count(e => e.Requested.GetValueOrDefault()), expiredByClientService.Count),
                MedianResponseTimeByLocation = locationGroups.ToDictionary(group => group.Key.ToString(), group => group.Median(d => d.ResponseTime)),
                MaxResponseTimeByLocation = locationGroups.ToDictionary(group => group.Key.ToString(), group => group.Max(d => d.ResponseTime)),
                SuccessRateByLocation = locationGroups.ToDictionary(group => group.Key.ToString(), group => Rate(group.Count(d => d.Success), group.Count()))
            };
            AggregateHttpSummary(data, summary);
            return summary;
        }

        /// <summary>
        /// Summarizes cached asset counts across all records, plus the common HTTP figures.
        /// </summary>
        private VistarCacheSummary AggregateVistarCache(string filePath)
        {
            List<CacheAnalyticsRequest> data = FileToList<CacheAnalyticsRequest>(filePath);
            var summary = new VistarCacheSummary
            {
                Type = AnalyticsType.VistarCache,
                MedianAssetsCached = data.Median(d => (int?)d.AssetsCached),
                MaxAssetsCached = data.Max(d => d.AssetsCached),
                MinAssetsCached = data.Min(d => d.AssetsCached)
            };
            AggregateHttpSummary(data, summary);
            return summary;
        }

        /// <summary>
        /// Sums and ranks the recorded byte counts, which equal the response lengths set in
        /// DownloadAsset.
        /// </summary>
        private VistarDownloadAssetSummary AggregateVistarDownloadAsset(string filePath)
        {
            List<DownloadAssetAnalyticsRequest> data = FileToList<DownloadAssetAnalyticsRequest>(filePath);
            var summary = new VistarDownloadAssetSummary
            {
                Type = AnalyticsType.VistarDownloadAsset,
                TotalBytesDownloaded = data.Sum(d => d.BytesDownloaded),
                MaxBytesDownloaded = data.Max(d => d.BytesDownloaded),
                MedianBytesDownloaded = data.Median(d => (int?)d.BytesDownloaded)
            };
            AggregateHttpSummary(data, summary);
            return summary;
        }

        /// <summary>
        /// Counts timeouts per ad location and per hour of CreatedOn, so the hour keys range from 0
        /// to 23.
        /// </summary>
        private GetAdTimeoutEventSummary AggregateGetAdTimeoutEvent(string filePath)
        {
            var data = FileToList<GetAdTimeoutEvent>(filePath);
            var locationGroups = data.GroupBy(d => d.AdLocation);
            var hourGroups = data.GroupBy(d => d.CreatedOn.Hour);
            var summary = new GetAdTimeoutEventSummary
            {
                Type = AnalyticsType.GetAdTimeoutEvent,
                RequestsByAdLocation = locationGroups.ToDictionary(d => d.Key, d => d.Count()),
                RequestsByHour = hourGroups.ToDictionary(d => d.Key, d => d.Count())
            };
            // Timeout events are not HTTP records, so only the base kiosk id, date and count are
            // filled.
            AggregateSummary(data, summary);
            return summary;
        }

        /// <summary>
        /// Fills the overall median and max response times and success rate over every record in
        /// the file, on top of the base summary fields.
        /// </summary>
        private void AggregateHttpSummary<T, TU>(List<T> data, TU summary)
            where T : HttpAnalyticsRequest
            where TU : HttpSummary
        {
            AggregateSummary(data, summary);
            summary.MedianResponseTime = data.Median(d => d.ResponseTime);
            summary.MaxResponseTime = data.Max(d => d.ResponseTime);
            summary.SuccessRate = Rate(data.Count(d => d.Success), data.Count);
        }

        /// <summary>
        /// The summary date is the calendar date of the first record's local time. First() needs a
        /// non-empty list, and FileToList guarantees that by throwing on empty input.
        /// </summary>
        private void AggregateSummary<T, TU>(List<T> data, TU summary)
            where T : BaseAnalyticsRequest
            where TU : Summary
        {
            summary.KioskId = _store.KioskId;
            summary.SummaryDate = data.First().LocalTime.Date;
            summary.Requests = data.Count;
        }

        /// <summary>
        /// For example, type VistarCache on a given day gives a file named
        /// VistarCache-yyyyMMdd.json under dataPath, resolved to a full path.
        /// </summary>
        private static string FilePath(string dataPath, AnalyticsType type, DateTime date)
        {
            const string format = "yyyyMMdd";
            return Path.GetFullPath(Path.Combine(dataPath, $"{type}-{date.ToString(format)}.json"));
        }

        /// <summary>
        /// Returns the fraction matches / total, or null when total is zero, so an empty group
        /// gives no rate instead of a division by zero. For example, 2 and 8 give 0.25.
        /// </summary>
        private static double? Rate(int matches, int total)
        {
            if (total == 0)
            {
                return null;
            }

            return (double)matches / total;
        }

        /// <summary>
        /// Parses a closed day file as a JSON array. It throws when the content yields null or an
        /// empty list, and SendAnalytics turns that into a move to Error.
        /// </summary>
        private List<T> FileToList<T>(string filePath)
        {
            var list = JsonConvert.DeserializeObject<List<T>>(File.ReadAllText(filePath));
            if (list == null || list.Count == 0)
            {
                throw new Exception($"No data found for file {filePath}");
            }

            return list;
        }
    }
}
