/*
 * Serves ads to the kiosk from an in-memory cache of ad-server responses and calls the ad server
 * only when a location has no usable cached ad. Cached ads live in a static dictionary keyed by ad
 * Id, so every instance shares them, along with the session flag and the expiry timer.
 * StartApplication creates the timer once and asks the server to cache assets, and StartSession
 * enables background preloading, which every GetAd call and each non-preload GetAds call triggers
 * again. Ads leave the cache through proof of play, explicit expiry, the two-hour timer sweep or
 * EndApplication, and expirable ones are expired on the server as they go.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using KioskClientService.API.App;
using KioskClientService.API.Services.Configuration;
using KioskClientService.API.Services.PlayerUI;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;

namespace KioskClientService.API.Services.Ads.AdServer
{
    using Ads = KioskClientService.API.Ads;

    public class AdServerService : Ads.IAdService
    {
        private readonly IAdServerClient _adServerClient;
        private readonly ILogger<AdServerService> _logger;
        private readonly IAssetService _assetService;
        private IApplicationConfiguration _config;
        private IOptionsSnapshotKioskConfiguration _kioskConfigiuration;

        /// <summary>
        /// Static so all instances share one cache. Keys are ad Ids, so an ad fetched again under
        /// the same Id replaces its entry.
        /// </summary>
        private static ConcurrentDictionary<string, AdServerCachedAdvertisement> Cached { get; } =
            new ConcurrentDictionary<string, AdServerCachedAdvertisement>(); 

        /// <summary>
        /// Static session flag read by PreLoadAds; only StartSession and EndSession change it.
        /// </summary>
        private static bool _inSession = false;

        public AdServerService(IAdServerClient adServerClient
            , ILogger<AdServerService> logger
            , IAssetService assetService
            , IApplicationConfiguration config,
            IOptionsSnapshotKioskConfiguration kioskConfigiuration)
        {
            _adServerClient = adServerClient;
            _logger = logger;
            _assetService = assetService;
            _config = config;
            _kioskConfigiuration = kioskConfigiuration;
        }

        /// <summary>
        /// Created by the first StartApplication and reused by later ones; nothing here disposes
        /// it.
        /// </summary>
        private static System.Threading.Timer _timer;

        public async Task<ApplicationResponse> StartApplication()
        {
            _logger.LogInfoWithSource("Starting service");
            if (_timer == null)
            {
                _logger?.LogInfoWithSource("Creating and starting ad expire timer");
                // The first sweep runs after 3 minutes, then every 3 minutes (180000 ms).
                var dueTime = (int) TimeSpan.FromMinutes(3).TotalMilliseconds;
                var intervalTime = (int) TimeSpan.FromMinutes(3).TotalMilliseconds;
                _timer = new System.Threading.Timer(o =>
                {
                    ExpireTimer();
                }, null, dueTime, intervalTime);
            }

            // Runs even when the timer already existed, so each StartApplication asks the server
            // to cache assets again.
            await Cache();
            return  new ApplicationResponse {};
        }

        public async Task<ApplicationResponse> EndApplication()
        {
            _logger?.LogInfoWithSource("Ending service");
            // Expires every cached ad and empties the cache; the timer keeps running.
            await ExpireAll();
            return new ApplicationResponse {};
        }

        public SessionResponse StartSession()
        {
            _inSession = true;
            _logger?.LogInfoWithSource("Starting session");
            // The preload only does work if ads are active and the local hour is inside the window
            // PreLoadAds allows.
            PreLoadAds();
            return new SessionResponse();
        }

        public SessionResponse EndSession()
        {
            // Clearing the flag stops later preloads; ads already cached stay until they expire.
            _inSession = false;
            _logger?.LogInfoWithSource("Ending session");
            return new SessionResponse();
        }

        public async Task<Ads.GetAdResponse> GetAd(Ads.GetAdRequest request)
        {
            try
            {
                var result = new Ads.GetAdResponse {AdLocation = request.AdLocation};
                // With ads switched off the response carries ServiceUnavailable, and the finally
                // block's PreLoadAds returns at once for the same reason.
                if (!_kioskConfigiuration.KioskClientAds.AdsActive)
                {
                    result.StatusCode = System.Net.HttpStatusCode.ServiceUnavailable;
                    return result;
                }

                // Looks for a cached ad at this location that is unrequested or whose
                // RequestedTime is at least 120 seconds old. Marking it requested makes the next
                // call prefer another ad.
                var cached = GetAdvertisement(request.AdLocation);
                if (cached != null)
                {
                    cached.Requested = true;
                    result.CopyFrom(cached);
                    return result;
                }

                // Falls back to a single-ad server call. False covers both a failed call and an ad
                // whose asset is not yet on disk.
                var gotAdAndCache = await GetAdAndCache(request.AdLocation);
                if (!gotAdAndCache)
                {
                    result.StatusCode = System.Net.HttpStatusCode.NotFound;
                    return result;
                }
                // Reads the cache again because GetAdAndCache only stores the ad. If the selection
                // still finds nothing, the response keeps its default status.
                cached = GetAdvertisement(request.AdLocation);
                if (cached != null)
                {
                    cached.Requested = true;
                    result.CopyFrom(cached);
                    return result;
                }
                return result;
            }
            finally
            {
               // Runs on every exit, including the early returns, so each ad request tops up the
               // preload locations.
               PreLoadAds();
            }
        }

        /// <summary>
        /// Fetches ads for configured preload locations that have no eligible cached ad, without
        /// blocking the caller.
        /// </summary>
        private void PreLoadAds()
        {
            if (!_kioskConfigiuration.KioskClientAds.AdsActive || !_inSession)
            {
                return;
            }

            var now = DateTime.Now;
            // The hour is local time: at 7:59 it skips, at 8:00 and 22:59 it runs, and at 23:00 it
            // skips.
            if (now.Hour < 8 || now.Hour >= 23)
            {   // don't downlaod ads after 11 pm and before 8
                return;
            }

            Task.Run((() =>
            {
                // With isPreload true, GetAdvertisements does not reset the flags of locations
                // whose ads are all in use; those locations are simply missing from the result.
                var cached = GetAdvertisements(_config.AdsToPreload, true);
                // Locations left after removing those with an eligible ad are fetched in one batch
                // call.
                var locations = _config.AdsToPreload.Except(cached.Keys).ToList();
                if (locations.Any())
                {
                    GetAdsAndCache(locations);
                }
            }));
        }


        /// <summary>
        /// Batch counterpart of GetAdAndCache. It returns false only when the server call fails,
        /// and ads whose asset is missing are skipped, so true can mean nothing was cached.
        /// </summary>
        private async Task<bool> GetAdsAndCache(List<Ads.AdLocation> adLocations)
        {
            _logger?.LogInfoWithSource(adLocations.ToJson());
            var response = await _adServerClient.GetAds(adLocations);
            if (!response.IsSuccessStatusCode)
            {
                return false;
            }
            var ads = response.Response.Data;
            ads.ForEach(a =>
            {
                var cached = new AdServerCachedAdvertisement
                {
                    Ad = a,
                    RequestedTime = DateTime.Now
                };
                // Without the asset file the ad can't be shown. It is expired on the server when
                // allowed and its asset is queued for download, so a later request can get an ad
                // with the asset in place.
                var asset = _assetService.GetAsset(cached.Ad.AssetId);
                if (asset == null)
                {
                    _logger?.LogErrorWithSource("DownloadAd succeeded but asset was not cached. Expiring get ad request now.");
                    if (a.Expirable)
                    { // expire the ad since we are going to get it again
                        _adServerClient.PostExpire(a.Id);
                    }
                    // queue a download for next time
                    _assetService.DownloadAsset(cached.Ad.ToAdServerAsset());
                    return;
                }

                // Only ads with a local asset path enter the cache.
                cached.AssetPath = _assetService.GetAssetCreativeFilePath(asset);
                AddAdvertisement(cached);
            });
            return true;
        }

        /// <summary>
        /// Applies the same selection rule as GetAdvertisement to each location. The result holds
        /// only the locations where an ad was chosen.
        /// </summary>
        private Dictionary<Ads.AdLocation, AdServerCachedAdvertisement> GetAdvertisements(
            List<Ads.AdLocation> adLocations, bool isPreload = false)
        {
            var result = new Dictionary<Ads.AdLocation, AdServerCachedAdvertisement>();
            adLocations.ForEach((location => 
           {
               // mark all as not requested
               var cachedList = Cached.Values.Where(ca => ca.Ad.Location == location).ToList();
               // An ad is eligible if it was never requested or its RequestedTime is at least 120
               // seconds old. RequestedTime is when the ad was cached, so an ad cached at 10:00:00
               // is eligible again from 10:02:00 even if it was served at 10:01:50. The oldest
               // eligible ad wins.
               var cached = cachedList.Where(ca => ca.Requested == false || (DateTime.Now - ca.RequestedTime).TotalSeconds >= 120).OrderBy(ca => ca.RequestedTime).FirstOrDefault();
               if (cached == null && !isPreload)
               {
                   // Every ad here is in use. Clearing their flags makes the next request for this
                   // location start over with the oldest ad, while this call returns nothing for
                   // it.
                   cachedList.ForEach(ca => ca.Requested = false);
                   return;
               }
               if (cached != null)
               {
                   // mark as requested so we get a different advertisement for the next request
                   cached.Requested = true;
                   result[location] = cached;
               }
           }));
           return result;
        }

        private void AddAdvertisement(AdServerCachedAdvertisement ca)
        {
            // Re-adding an existing Id replaces the entry, which also resets Requested and
            // RequestedTime.
            Cached[ca.Ad.Id] = ca;     // update or add
        }

        private async Task<bool> ExpireAll()
        {
            _logger?.LogInfoWithSource("Expiring all ads");
            var tasks = new List<Task>();
            // Takes a snapshot first because ExpireAdAndRemoveFromCache removes entries while the
            // loop runs.
            var toExpire = Cached.Values.ToList();
            foreach (var cachedAdvertisement in toExpire)
            {
                tasks.Add(ExpireAdAndRemoveFromCache(cachedAdvertisement.Ad.Id));
            }
            await Task.WhenAll(tasks);
            // Clear also drops any ad added while the expirations were awaited, with no server
            // expire call for it.
            Cached.Clear();
            return true;
        }

        /// <summary>
        /// Removes the ad from the cache before any server call, so two callers racing on one Id
        /// expire it at most once; false means it was already gone. The server response is not
        /// checked.
        /// </summary>
        private async Task<bool> ExpireAdAndRemoveFromCache(string advertisementId)
        {
            _logger?.LogInfoWithSource("Expiring " + advertisementId);
            var cached = GetAdvertisement(advertisementId, true);
            if (cached == null)
            {
                return false;
            }

            if (cached.Ad.Expirable)
            {
                var expireResponse = await _adServerClient.PostExpire(advertisementId);
            }

            return true;
        }

        /// <summary>
        /// With remove true it takes the ad out of the cache; with false it only looks it up.
        /// Either way it returns null when the Id is absent.
        /// </summary>
        private AdServerCachedAdvertisement GetAdvertisement(string advertisementId, bool remove)
        {
            AdServerCachedAdvertisement tmp;
            if (remove)
            {
                Cached.TryRemove(advertisementId, out tmp);
            }
            else
            {
                Cached.TryGetValue(advertisementId, out tmp);
            }

            return tmp;
        }
        
        /// <summary>
        /// Single-location form of the selection in GetAdvertisements, except that it does not mark
        /// the chosen ad, so callers set Requested themselves. With isPreload false and no eligible
        /// ad, it resets the location's flags and returns null.
        /// </summary>
        private AdServerCachedAdvertisement GetAdvertisement(Ads.AdLocation adLocation, bool isPreload = false)
        {
            var cachedList = Cached.Values.Where(x => x.Ad.Location == adLocation).ToList();
            var cached = cachedList.Where(x => x.Requested == false || (DateTime.Now - x.RequestedTime).TotalSeconds >= 120).OrderBy(x => x.RequestedTime).FirstOrDefault();
            if (cached == null && !isPreload)
            {
                cachedList.ForEach(x => x.Requested = false);
                return null;
            }

            return cached;
        }
        
        /// <summary>
        /// Unlike the batch path, the server expire here is awaited before the asset download is
        /// queued.
        /// </summary>
        private async Task<bool> GetAdAndCache(Ads.AdLocation adLocation)
        {
            var response = await _adServerClient.GetAd(adLocation);
            if (!response.IsSuccessStatusCode)
            {
                return false;
            }

            var result = false;

            var ad = response.Response.Data;
            var cached = new AdServerCachedAdvertisement
            {
                Ad = ad,
                RequestedTime = DateTime.Now
            };
            var asset = _assetService.GetAsset(cached.Ad.AssetId);
            if (asset == null)
            {
                _logger?.LogError("DownloadAd succeeded but asset was not cached.  Expiring get ad request now.");
                if (ad.Expirable)
                {   // expire the ad since we are going to get it again
                    await _adServerClient.PostExpire(ad.Id);
                }
                // queue a download for next time
                _assetService.DownloadAsset(cached.Ad.ToAdServerAsset());
            }
            else
            {
                cached.AssetPath = _assetService.GetAssetCreativeFilePath(asset);
                AddAdvertisement(cached);
                result = true;
            }

            return result;
        }

        private List<Ads.AdLocation> GetAdLocations(string view)
        {
            // Unknown views give an empty list, which GetAds(view) turns into NoContent.
            _config.AdsToPreloadByView.TryGetValue(view, out var locations);
            return locations ?? new List<Ads.AdLocation>();
        }

        /// <summary>
        /// Serves cached ads per location and batch-fetches the rest. Responses for cached
        /// locations come first, then those for fetched ones, each group in the order of locations.
        /// </summary>
        public async Task<Ads.GetAdsResponse> GetAds(List<Ads.AdLocation> locations, bool isPreload = false)
        {
            try
            {
                _logger?.LogInfoWithSource(locations.ToJson());
                var result = new Ads.GetAdsResponse();
                // With ads off, this returns an empty list and does not set StatusCode here.
                if (!_kioskConfigiuration.KioskClientAds.AdsActive)
                {
                    return result;
                }
                var cached = GetAdvertisements(locations, isPreload);
                var locationsToCache = new List<Ads.AdLocation>();
                foreach (var location in locations)
                {
                    if (cached.TryGetValue(location, out var c))
                    {
                        // A preload leaves the ad unrequested so the next real request can still
                        // take it, undoing the mark GetAdvertisements set.
                        c.Requested = !isPreload;
                        result.GetAdResponses.Add(new Ads.GetAdResponse().CopyFrom(c));
                    }
                    else
                    {
                        locationsToCache.Add(location);
                    }
                }

                if (locationsToCache.Any())
                {
                    await GetAdsAndCache(locationsToCache);
                    // Re-reads the fetched locations to pick up what GetAdsAndCache stored;
                    // locations still missing get no entry.
                    cached = GetAdvertisements(locationsToCache, isPreload);
                    foreach (var location in locationsToCache)
                    {
                        if (cached.TryGetValue(location, out var c))
                        {
                            c.Requested = !isPreload;
                            result.GetAdResponses.Add(new Ads.GetAdResponse().CopyFrom(c));
                        }
                    }
                }
                // Returns NotFound only when no location produced an ad; partial results still
                // report OK.
                result.StatusCode = result.GetAdResponses.Any() ? System.Net.HttpStatusCode.OK : System.Net.HttpStatusCode.NotFound;
                return result;
            }
            finally
            {
                // A preload call does not start another preload.
                if (!isPreload)
                {
                    PreLoadAds();
                }
            }
        }

        public async Task<Ads.GetAdsResponse> GetAds(string view, bool isPreload = false)
        {
            var locations = GetAdLocations(view);
            if (!locations.Any())
            {
                return new Ads.GetAdsResponse {StatusCode = System.Net.HttpStatusCode.NoContent};
            }

            var ads = await GetAds(locations, isPreload);
            return ads;
        }

        public async Task<ProofOfPlayResponse> PostProofOfPlay(string advertisementId, 
            ProofOfPlayRequest proofOfPlayRequest)
        {
            _logger?.LogInfoWithSource("Posting " + proofOfPlayRequest.ToJson());
            var result = new ProofOfPlayResponse();
            // Proof of play consumes the cached ad by removing it before posting. A second post
            // for the same Id then returns NotFound, and the timer sweep will not expire the ad
            // later.
            var cached = GetAdvertisement(advertisementId, true);
            if (cached == null)
            {
                result.StatusCode = System.Net.HttpStatusCode.NotFound;
                return result;
            }
            // The Id passed in overrides any Id already set on the request.
            proofOfPlayRequest.AdvertisementId = advertisementId;
            var apiResponse = await _adServerClient.PostProofOfPlay(proofOfPlayRequest);
            apiResponse.CopyTo(result);
            result.ResponseTime = apiResponse.ResponseTime;
            return result;
        }

        public async Task<ExpireResponse> Expire(string advertisementId)
        {
            _logger?.LogInfoWithSource("Expiring " + advertisementId);
            var result = new ExpireResponse();
            // The ad is removed from the cache even when it is not expirable; in that case no
            // server call is made and the response keeps its defaults.
            var cached = GetAdvertisement(advertisementId, true);
            if (cached == null)
            {
                result.StatusCode = System.Net.HttpStatusCode.NotFound;
                return result;
            }
            if (cached.Ad.Expirable)
            {
                var apiResponse = await _adServerClient.PostExpire(advertisementId);
                apiResponse.CopyTo(result);
                result.ResponseTime = apiResponse.ResponseTime;
            }
            return result;
        }

        /// <summary>
        /// Asks the server to cache ads for every display-area location and hands the returned
        /// assets to the asset service. On a failed call it returns the copied status and leaves
        /// assets alone.
        /// </summary>
        public async Task<CacheResponse> Cache()
        {
            _logger?.LogInfoWithSource("Caching ads");
            if (!_kioskConfigiuration.KioskClientAds.AdsActive)
            {
                return new CacheResponse {StatusCode = System.Net.HttpStatusCode.ServiceUnavailable};
            }
            var apiResponse = await _adServerClient.CacheAds(Ads.DisplayArea.AdLocations);
            var result = new CacheResponse();
            apiResponse.CopyTo(result);
            result.ResponseTime = apiResponse.ResponseTime;
            if (apiResponse.IsSuccessStatusCode)
            {
                var ads = apiResponse.Response.Data;

                // A successful call with no data returns without touching assets, leaving
                // AssetCacheCount unset.
                if (ads == null)
                {
                    _logger.LogInfoWithSource("Cache response did not contain any assets");
                    return result;
                }

                // Each ad becomes an AdServerAsset keyed by AssetId, so ManageAssets receives the
                // full list of creatives the server named.
                _assetService.ManageAssets(ads.Select(a => new AdServerAsset {AssetId = a.AssetId, AssetUrl = a.AssetUrl, MimeType = a.MimeType}).ToList<BaseAsset>());
                result.AssetCacheCount = ads.Count;
                return result;
            }
            _logger.LogErrorWithSource("Did not cache ads successfully");
            return result;
        }


        private async Task ExpireTimer()
        {
            await ExpireCachedAds();
        }

        private async Task ExpireCachedAds()
        { 
            // The cutoff is two hours before now. A sweep at 14:00 expires ads cached before
            // 12:00, oldest first, whether or not they were requested.
            var age = DateTime.Now.AddMinutes(-120);
            var toExpire = Cached.Values.Where(x => x.RequestedTime < age).OrderBy(x => x.RequestedTime).ToList();
            if (toExpire.Count == 0)
            {
                return;
            }
            _logger?.LogInfoWithSource($"Found {toExpire.Count} ads to expire");
            var tasks = new List<Task>();
            foreach (var cachedAdvertisement in toExpire)
            {
                tasks.Add(ExpireAdAndRemoveFromCache(cachedAdvertisement.Ad.Id));
                _logger?.LogInfoWithSource($"Expiring {cachedAdvertisement.Ad.Id}, requested {cachedAdvertisement.Requested}, cached {cachedAdvertisement.RequestedTime}");
            }
            await Task.WhenAll(tasks);
        }


    }

    /// <summary>
    /// Cache entry. RequestedTime is set when the ad is fetched and does not change when it is
    /// served, and Requested marks an ad already handed out so that selection rotates.
    /// </summary>
    public class AdServerCachedAdvertisement
    {
        public Ad Ad { get; set; }
        public DateTime RequestedTime { get; set; }
        public string AssetPath { get; set; }
        public bool Requested { get; set; }
    }
}
