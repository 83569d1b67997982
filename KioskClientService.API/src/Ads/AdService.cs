/*
 * Serves advertisements to kiosk display locations from a process-wide cache keyed by
 * advertisement id, and calls the ad API through _vistarAPI when no usable cached ad exists,
 * reporting fetches, proofs of play and expirations to analytics. A cached ad is usable for a
 * location when it is not marked Requested, or when it was cached at least 120 seconds ago;
 * outside preloading, finding none resets that location's ads to unrequested. GetAd and
 * non-preload GetAds end by calling PreLoadAds, which tops up the configured preload locations in
 * the background during a session. StartApplication starts a static timer that later expires ads
 * cached over 30 minutes earlier, and EndApplication expires everything and stops it. The cache,
 * timer, session flag and timer instance are static, so all AdService instances share them.
 */
using KioskClientService.API.App;
using KioskClientService.API.Models;
using KioskClientService.API.Services;
using KioskClientService.API.Services.Ads;
using KioskClientService.API.Services.Configuration;
using KioskClientService.API.Vistar;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace KioskClientService.API.Ads
{
    public class AdService : IAdService
    {
        private ILogger<AdService> _logger;
        private IApplicationConfiguration _applicationConfiguration;
        private IVistarAPIClient _vistarAPI;
        private IStoreService _storeService;
        private IAssetService _assetService;
        private readonly IAnalyticsService _analytics;

        /// <summary>
        /// Copied once at construction; when false GetAd answers ServiceUnavailable, GetAds returns
        /// an empty response and PreLoadAds does nothing.
        /// </summary>
        private bool _adsActive;
        private List<AdLocation> _preloadedAds;
        /// <summary>
        /// Static so only one timer exists per process: StartApplication creates it only while this
        /// is null, and EndApplication sets it back to null.
        /// </summary>
        private static Timer _timer;
        /// <summary>
        /// Overwritten by both StartApplication and StartSession, so timed expiry runs through
        /// whichever instance set it last.
        /// </summary>
        private static AdService _adService; // needed because _timer is static and must use a static callback

        /// <summary>
        /// Keyed by Advertisement.Id; lookups by location scan a snapshot of all values.
        /// </summary>
        private static ConcurrentDictionary<string, CachedAdvertisement> Cached { get; } = new ConcurrentDictionary<string, CachedAdvertisement>();

        /// <summary>
        /// Set by StartSession and cleared by EndSession; PreLoadAds does nothing while it is
        /// false.
        /// </summary>
        private static bool _inSession = false; // consider this a 'global' state info; does not deal with session ids

        public AdService(IApplicationConfiguration applicationConfiguration, ILogger<AdService> logger, IVistarAPIClient vistarAPI, IStoreService storeService, IAssetService assetService, IAnalyticsService analytics)
        {
            _applicationConfiguration = applicationConfiguration;
            _logger = logger;
            _vistarAPI = vistarAPI;
            _storeService = storeService;
            _assetService = assetService;
            _analytics = analytics;

            _adsActive = _applicationConfiguration.AdsActive;
            _preloadedAds = _applicationConfiguration.AdsToPreload;
        }

        // Session start/end:

        public async Task<ApplicationResponse> StartApplication()
        {
            _logger?.LogInformation("AdService.StartApplication");

            // Awaited before the timer check, so assets are cached on every call even when the
            // timer is already running.
            await _assetService.Cache();

            if (_timer == null)
            {
                _logger?.LogInformation("AdService.EndApplication - creating and starting timer");

                // First callback after 30 * 60 * 1000 = 1,800,000 ms, then one every 60,000 ms.
                int thirtyMinutesFromNowInMilliseconds = 30 * 60 * 1000; // start looking for ads to expire in 30 minutes
                int oneMinuteFromNowInMilliseconds = 1 * 60 * 1000;      // every minute after that, look for expired ads

                // Set before the timer exists so the static callback has an instance to use.
                _adService = this;

                _timer = new Timer(o =>
                {
                    ExpireTimer();
                }, null, thirtyMinutesFromNowInMilliseconds, oneMinuteFromNowInMilliseconds);
            }

            return new ApplicationResponse();
        }

        public async Task<ApplicationResponse> EndApplication()
        {
            _logger?.LogInformation("AdService.EndApplication");
            // Runs before the timer is stopped, so every ad in the cache is removed and reported
            // expired on shutdown.
            ExpireAll();

            if (_timer != null)
            {
                _logger?.LogInformation("AdService.EndApplication - stopping timer");
                // -1 for both due time and period disables further callbacks; clearing the field
                // lets a later StartApplication create a fresh timer.
                _timer.Change(-1, -1);
                _timer = null;
            }

            return new ApplicationResponse();
        }

        /// <summary>
        /// The timer callback is static, so it reaches instance state through _adService and does
        /// nothing if no instance has been recorded yet.
        /// </summary>
        private static void ExpireTimer()
        {
            if (_adService != null)
            {
                _adService.ExpireCachedAds();
            }
        }

        public SessionResponse StartSession()
        {
            // Must come before PreLoadAds, which returns early unless _inSession is true.
            _adService = this;
            _inSession = true;

            PreLoadAds();

            return new SessionResponse();
        }

        public SessionResponse EndSession()
        {
            // Only stops future preloads; cached ads stay until the timer or EndApplication
            // expires them.
            _inSession = false;
            // nothing else to do now
            return new SessionResponse();
        }

        // handle proof of play for vistar

        public async Task<ProofOfPlayResponse> PostProofOfPlay(string advertisementId, ProofOfPlayRequest proofOfPlayRequest)
        {
            _logger?.LogInformation("AdService.ProofOfPlay");

            var result = new ProofOfPlayResponse();

            // Passing true removes the ad from the cache, so a second proof of play or expire for
            // the same id gets NotFound.
            var ad = GetAdvertisement(advertisementId, true);
            if (ad == null)
            {
                result.StatusCode = HttpStatusCode.NotFound;

                _analytics.VistarProofOfPlay(proofOfPlayRequest, result, null);

                return result;
            }

            // Calls the ad's own proof-of-play URL and copies the API status into the response
            // returned to the caller.
            var resp = await _vistarAPI.GetProofOfPlay(new VistarProofOfPlayRequest { ProofOfPlayUrl = ad.Advertisement.ProofOfPlayUrl });
            resp.CopyTo(result);
            result.ResponseTime = resp.ResponseTime;

            _analytics.VistarProofOfPlay(proofOfPlayRequest, result, ad);

            return result;
        }

        // handle expire

        public async Task<ExpireResponse> Expire(string advertisementId)
        {
            _logger?.LogInformation("AdService.Expire");

            var result = new ExpireResponse();

            // Like proof of play, this removes the ad from the cache before the API is called, so
            // it is gone even if the expiration request fails.
            var ad = GetAdvertisement(advertisementId, true);
            if (ad == null)
            {
                result.StatusCode = HttpStatusCode.NotFound;

                // AdExpirationSource.Controller marks caller-driven expirations, as opposed to
                // ClientService in the private Expire overload.
                _analytics.VistarExpire(new VistarExpirationRequest(), result, null, AdExpirationSource.Controller);

                return result;
            }

            var vistarRequest = new VistarExpirationRequest { ExpirationUrl = ad.Advertisement.ExpirationUrl };
            var resp = await _vistarAPI.GetExpiration(vistarRequest);
            resp.CopyTo(result);
            result.ResponseTime = resp.ResponseTime;

            _analytics.VistarExpire(vistarRequest, result, ad, AdExpirationSource.Controller);

            return result;
        }

        /// <summary>
        /// Always asks the API for a fresh ad for the location before reading the cache, whereas
        /// GetAds tries the cache first; the finally block runs PreLoadAds on every exit path.
        /// </summary>
        public async Task<GetAdResponse> GetAd(GetAdRequest request)
        {
            void EndGetAdRequest()
            {
                PreLoadAds();
            };

            try
            {
                _logger?.LogInformation("AdService.GetAd");


                var result = new GetAdResponse { AdLocation = request.AdLocation };

                if (!_adsActive)
                {
                    result.StatusCode = HttpStatusCode.ServiceUnavailable;
                    return result;
                }

                // False when the API call fails or none of the returned ads had a cached asset;
                // the response then goes back with no status set here.
                if (!await GetAdAndCache(request.AdLocation))
                {
                    return result;
                }

                // Picks the oldest usable ad for the location, which can be an older cached ad
                // rather than the one just fetched.
                var ad = GetAdvertisement(request.AdLocation);
                if (ad != null)
                {
                    // RequestedTime is not updated, so the 120-second reuse window counts from
                    // when the ad was cached, not from this hand-out.
                    ad.Requested = true;
                    result.CopyFrom(ad);
                    return result;
                }

                return result;
            }
            finally
            {
                EndGetAdRequest();
            }
        }

        /// <summary>
        /// Serves each location from the cache first and fetches all misses in one API call; with
        /// isPreload true the picked ads are left unrequested and no PreLoadAds follows.
        /// </summary>
        public async Task<GetAdsResponse> GetAds(List<AdLocation> locations, bool isPreload = false)
        {
            void EndGetAdsRequest()
            {
                if (!isPreload)
                {
                    PreLoadAds();
                }
            };

            try
            {
                _logger?.LogInfoWithSource(locations.ToJson());

                var result = new GetAdsResponse();
                if (!_adsActive)
                {
                    return result;
                }

                // GetAdvertisements marks each pick Requested; the assignments below then set it
                // to !isPreload, so a preload only peeks without consuming.
                var cachedAds = GetAdvertisements(locations, isPreload);

                var locationsToCache = new List<AdLocation>();
                foreach (var location in locations)
                {
                    if (cachedAds.TryGetValue(location, out var ad))
                    {
                        ad.Requested = !isPreload;
                        result.GetAdResponses.Add(new GetAdResponse().CopyFrom(ad));
                    }
                    else
                    {
                        locationsToCache.Add(location);
                    }
                }

                if (locationsToCache.Any())
                {
                    await GetAdsAndCache(locationsToCache);
                    // Only the missing locations are re-read; a location still without a usable ad
                    // after the fetch is simply absent from GetAdResponses.
                    cachedAds = GetAdvertisements(locationsToCache, isPreload);

                    foreach (var location in locationsToCache)
                    {
                        if (cachedAds.TryGetValue(location, out var ad))
                        {
                            ad.Requested = !isPreload;
                            result.GetAdResponses.Add(new GetAdResponse().CopyFrom(ad));
                        }
                    }
                }

                // OK if at least one location got an ad, even when others did not; NotFound only
                // when none did.
                result.StatusCode = result.GetAdResponses.Any() ? HttpStatusCode.OK : HttpStatusCode.NotFound;

                return result;
            }
            finally
            {
                EndGetAdsRequest();
            }
        }

        public async Task<GetAdsResponse> GetAds(string view, bool isPreload = false)
        {
            var locations = GetAdLocations(view);
            // An unknown view or an empty configured list returns NoContent without calling the
            // API.
            if (!locations.Any())
            {
                return new GetAdsResponse 
                { 
                    StatusCode = HttpStatusCode.NoContent
                };
            }

            var result = await GetAds(locations, isPreload);

            return result;
        }

        /// <summary>
        /// Requests a single display area and assigns every returned ad to adLocation without
        /// checking its DisplayAreaId; returns true only if at least one ad was cached.
        /// </summary>
        private async Task<bool> GetAdAndCache(AdLocation adLocation)
        {
            var resp = await _vistarAPI.GetAd(_storeService.KioskId, new List<VistarDisplayArea> { DisplayArea.GetDisplayArea(adLocation).ToVistarDisplayArea() });
            _analytics.VistarGetAd(adLocation, resp);
            if (!resp.IsSuccessStatusCode)
            {
                return false;
            }

            var result = false;
            resp.Response.advertisement.ToAdvertisements().ForEach(a =>
            {
                var ad = new CachedAdvertisement
                {
                    AdLocation = adLocation,
                    Advertisement = a,
                    RequestedTime = DateTime.Now
                };

                // An ad whose asset is not cached is reported expired to the API and its asset
                // download is started, so a later request can serve it; it is not added to the
                // cache.
                var asset = _assetService.GetAsset(ad.Advertisement.AssetId);
                if (asset == null)
                {
                    // the asset is not complete... expire this ad and download the asset
                    _logger?.LogError("DownloadAd succeeded but asset was not cached.  Expiring get ad request now.");
                    Expire(ad);
                    _assetService.DownloadAsset(ad.Advertisement.ToAsset());
                    return;
                }

                ad.AssetPath = _assetService.GetAssetCreativeFilePath(asset);

                // Stored by advertisement id, so an ad returned again replaces its earlier entry
                // and RequestedTime restarts.
                AddAdvertisement(ad);

                result = true;
            });

            return result;
        }

        public async Task<CacheResponse> Cache()
        {
            var response = await _assetService.Cache();

            return response;
        }

        /// <summary>
        /// Returns true whenever the API call succeeds, even if no ad ends up cached because assets
        /// were missing.
        /// </summary>
        private async Task<bool> GetAdsAndCache(List<AdLocation> adLocations)
        {
            _logger?.LogInfoWithSource(adLocations.ToJson());

            var displayAreas = adLocations.Select(adLocation => DisplayArea.GetDisplayArea(adLocation).ToVistarDisplayArea()).ToList();

            var resp = await _vistarAPI.GetAd(_storeService.KioskId, displayAreas);
            // Analytics gets the single location when only one was requested; a batch is reported
            // as AdLocation.NotLoading.
            _analytics.VistarGetAd(adLocations.Count == 1 ? adLocations[0] : AdLocation.NotLoading, resp);
            if (!resp.IsSuccessStatusCode)
            {
                return false;
            }

            resp.Response.advertisement.ToAdvertisements().ForEach(a =>
            {
                var ad = new CachedAdvertisement
                {
                    AdLocation = Enum.Parse<AdLocation>(a.DisplayAreaId),
                    Advertisement = a,
                    RequestedTime = DateTime.Now
                };

                var asset = _assetService.GetAsset(ad.Advertisement.AssetId);
                if (asset == null)
                {
                    // the asset is not complete... expire this ad and download the asset
                    _logger?.LogError("DownloadAd succeeded but asset was not cached.  Expiring get ad request now.");
                    Expire(ad);
                    _assetService.DownloadAsset(ad.Advertisement.ToAsset());
                    return;
                }

                ad.AssetPath = _assetService.GetAssetCreativeFilePath(asset);

                AddAdvertisement(ad);
            });

            return true;
        }

        /// <summary>
        /// Removes the ad before notifying the API, so concurrent expiries of one id send only one
        /// request; false when the id is no longer cached.
        /// </summary>
        private async Task<bool> ExpireAdAndRemoveFromCache(string advertisementId)
        { 
            _logger?.LogInformation("AdService.Expire");

            var ad = GetAdvertisement(advertisementId, true);
            if (ad == null)
            {
                return false; 
            }

            var expired = await Expire(ad);
            return expired;
        }

        /// <summary>
        /// Only notifies the API and analytics; it does not touch the cache. The result mirrors the
        /// API's success status.
        /// </summary>
        private async Task<bool> Expire(CachedAdvertisement ad)
        {
            var result = new ExpireResponse();

            var vistarRequest = new VistarExpirationRequest { ExpirationUrl = ad.Advertisement.ExpirationUrl };
            var resp = await _vistarAPI.GetExpiration(vistarRequest);
            resp.CopyTo(result);
            result.ResponseTime = resp.ResponseTime;

            _analytics.VistarExpire(vistarRequest, result, ad, AdExpirationSource.ClientService);

            return resp.IsSuccessStatusCode;
        }

        /// <summary>
        /// Iterates a copied list so the cache can change during the loop; each ad is removed
        /// before its first await, then Clear empties anything added meanwhile. Returns true in
        /// every case.
        /// </summary>
        private bool ExpireAll()
        {
            _logger?.LogInformation("AdService.ExpireAll");

            Cached.Values.ToList().ForEach(async x =>
            {
                await ExpireAdAndRemoveFromCache(x.Advertisement.Id);
            });
            Cached.Clear();

            return true;
        }

        private CachedAdvertisement GetAdvertisement(AdLocation adLocation, bool isPreload = false)
        {
            var ads = Cached.Values.ToList().Where(x => x.AdLocation == adLocation).ToList();
            // Example: ad A cached at 10:00:00 and already Requested, ad B cached at 10:01:30 and
            // unrequested; at 10:01:40 A is 100 seconds old and excluded, so B is chosen; at
            // 10:02:00 A reaches 120 seconds and, being older, wins.
            var ad = ads.Where(x => !x.Requested || (DateTime.Now - x.RequestedTime).TotalSeconds >= 120).OrderBy(x => x.RequestedTime).FirstOrDefault();
            // When nothing qualifies, every ad for the location is reset to unrequested so the
            // next call can reuse them; preload lookups skip this reset.
            if (ad == null && !isPreload)
            {
                ads.ForEach(x =>
                {
                    x.Requested = false;
                });
                return null;
            }

            return ad;
        }

        /// <summary>
        /// remove true takes the ad out of the cache and returns it; false only reads it. Both
        /// return null for an unknown id.
        /// </summary>
        private CachedAdvertisement GetAdvertisement(string advertisementId, bool remove)
        {
            if (remove)
            {
                Cached.TryRemove(advertisementId, out var item);
                return item;
            }
            Cached.TryGetValue(advertisementId, out var item2);
            return item2;
        }

        /// <summary>
        /// Applies the same selection and reset rules as the per-location lookup, but also marks
        /// each pick Requested; locations with no pick are left out of the dictionary.
        /// </summary>
        private Dictionary<AdLocation, CachedAdvertisement> GetAdvertisements(List<AdLocation> adLocations, bool isPreload = false)
        {
            var result = new Dictionary<AdLocation, CachedAdvertisement>();

            adLocations.ForEach(location =>
            {
                var x = Cached.Values.ToList().Where(ca => ca.AdLocation == location).ToList();
                var y = x.Where(ca => !ca.Requested || (DateTime.Now - ca.RequestedTime).TotalSeconds >= 120).OrderBy(ca => ca.RequestedTime).FirstOrDefault();
                if (y == null && !isPreload)
                {
                    x.ForEach(ca =>
                    {
                        ca.Requested = false;
                    });
                    return;
                }

                if (y != null)
                {
                    y.Requested = true;
                    result[location] = y;
                }
            });

            return result;
        }

        private void AddAdvertisement(CachedAdvertisement ca)
        {
            Cached[ca.Advertisement.Id] = ca;
        }

        private void PreLoadAds()
        {
            if (!_adsActive)
            {
                return;
            }

            if (!_inSession)
            {
                return;
            }

            DateTime now = DateTime.Now;
            // Uses local time: 07:59 and 23:00 are skipped, 08:00 through 22:59 preload.
            if (now.Hour < 8 || now.Hour >= 23)
            {
                return;
            }

            // Runs on the thread pool, so the calling request does not wait for the preload fetch.
            Task.Run(() =>
            {
                var resp = GetAdvertisements(_preloadedAds, true);
                // Locations that already have a usable cached ad are left out; Except also removes
                // duplicate locations.
                var adLocationsToCache = _preloadedAds.Except(resp.Keys).ToList();
                if (adLocationsToCache.Any())
                {
                    GetAdsAndCache(adLocationsToCache);
                }
            });
        }

        /// <summary>
        /// Expires every ad cached more than 30 minutes ago, oldest first, whether or not it was
        /// handed out; at 14:00 the cutoff is 13:30.
        /// </summary>
        private async void ExpireCachedAds()
        {
            DateTime age = DateTime.Now.AddMinutes(-30);
            var agedAds = Cached.Values.ToList().Where(x => x.RequestedTime < age).OrderBy(x => x.RequestedTime).ToList();
            if (agedAds.Count == 0)
            {
                return;
            }

            _logger?.LogInformation($"AdService.ExpireCachedAds - Found {agedAds.Count} ads to expire");

            agedAds.ForEach(async ad =>
            {
                await ExpireAdAndRemoveFromCache(ad.Advertisement.Id);

                _logger?.LogInformation($"AdService.ExpireCachedAd - expiring {ad.Advertisement.Id}, requested {ad.Requested}, cached {ad.RequestedTime}");
            });
        }

        /// <summary>
        /// A view missing from AdsToPreloadByView, or mapped to null, yields an empty list.
        /// </summary>
        private List<AdLocation> GetAdLocations(string view)
        {
            _applicationConfiguration.AdsToPreloadByView.TryGetValue(view, out var result);
            return result ?? new List<AdLocation>();
        }
    }
}
