/*
 * Keeps a persistent cache of subscription plans and promo campaigns fetched from the proxy API.
 * RefreshIfNeeded deletes the cache when plans are turned off in configuration. Otherwise it
 * refreshes when the cache is missing, when the cached plan settings differ from configuration, or
 * when NeedsUpdate finds the cache stale. ForceRefreshSubscriptionPlan fetches both lists through
 * GetProxySubscriptionPlans and writes them only if both calls succeed, so a failed fetch leaves
 * the old cache in place. GetSubscriptionPlanData reads the cache and falls back to an empty
 * object.
 */
using KioskClientService.API.App;
using KioskClientService.API.Services.App;
using KioskClientService.API.Services.Configuration;
using KioskClientService.API.Services.ProxyApi;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.Subscription
{
    public class SubscriptionService : ISubscriptionService
    {
        private IProxyApi _proxyApi;
        private ILogger<SubscriptionService> _logger;
        private IPersistentDataCacheService _persistentDataCacheService;
        private readonly IKioskConfiguration _kioskConfiguration;
        /// <summary>
        /// The cache key used by every read, write and delete in this class.
        /// </summary>
        private string _cacheFileName { get { return "SubscriptionPlans"; } }
        public SubscriptionService(IProxyApi proxyApi, ILogger<SubscriptionService> logger, IPersistentDataCacheService persistentDataCacheService, IOptionsSnapshotKioskConfiguration optionsSnapshotKioskConfiguration)
        {
            _proxyApi = proxyApi;
            _logger = logger;
            _persistentDataCacheService = persistentDataCacheService;
            _kioskConfiguration = optionsSnapshotKioskConfiguration;
        }

        public async Task<SubscriptionPlansData> GetSubscriptionPlanData()
        {
            _logger?.LogInfoWithSource("Started");
            PersistentDataWrapper<SubscriptionPlansData> pd = await _persistentDataCacheService.Read<SubscriptionPlansData>(_cacheFileName, true);
            // A missing cache yields a new object with Active false and empty lists, never null.
            if (pd == null || pd.Data == null)
            {
                _logger?.LogInfoWithSource("Cache is not set");
                return new SubscriptionPlansData();
            }
            return pd.Data;
        }


        /// <summary>
        /// Check cache to see if we need to update it and if so update it
        /// </summary>
        public async Task RefreshIfNeeded()
        {
            // The logged time is today's 04:00 plus this process's random offset.
            _logger?.LogInfoWithSource($"Started with random refresh time of {DateTime.Today.AddHours(4).AddSeconds(updateSeconds)}");
            // Checked before reading the cache, so turning plans off removes the cached data on
            // the next call.
            if (!_kioskConfiguration.KioskClientSubscriptions.SubscriptionPlansActive)
            {
                _logger?.LogInfoWithSource("SubscriptionPlanActive is false, deleting cache");
                _persistentDataCacheService.Delete(this._cacheFileName);
                return;
            }
            PersistentDataWrapper<SubscriptionPlansData> pd = await _persistentDataCacheService.Read<SubscriptionPlansData>(_cacheFileName, true);
            if (pd == null || pd.Data == null)
            {
                _logger?.LogInfoWithSource("Cache is not set - refreshing");
                await ForceRefreshSubscriptionPlan();
                return;
            }

            // The plan settings are stored with the cache, so changing either setting in
            // configuration forces a refetch before any age check.
            if (pd.Data.BrowseStarzSubscriptionPlan != _kioskConfiguration.KioskClientSubscriptions.BrowseStarzSubscriptionPlan)
            {
                _logger?.LogInfoWithSource($"BrowseStarzSubscriptionPlan is different from current cache {pd.Data.BrowseStarzSubscriptionPlan} - refreshing");
                await ForceRefreshSubscriptionPlan();
                return;
            }

            if (pd.Data.MyBagStarzSubscriptionPlan != _kioskConfiguration.KioskClientSubscriptions.MyBagStarzSubscriptionPlan)
            {
                _logger?.LogInfoWithSource($"MyBagStarzSubscriptionPlan is different from current cache {pd.Data.MyBagStarzSubscriptionPlan} - refreshing");
                await ForceRefreshSubscriptionPlan();
                return;
            }

            // Age is measured from the cache's Modified time to the current local time.
            if (NeedsUpdate(DateTime.Now - pd.Modified))
            {
                _logger?.LogInfoWithSource($"Cache is from ealier than today {pd.Modified} - refreshing");
                await ForceRefreshSubscriptionPlan();
            }
        }

        /// <summary>
        /// Decides from cache age and local time. Any cache 26 hours or older is refreshed at once.
        /// Otherwise refreshes happen only between 04:00 and 06:00 (updatePeriod is 7200 seconds),
        /// after this kiosk's random time and only for a cache more than two hours old. Example:
        /// with updateSeconds at 3600 the random time is 05:00. At 05:10 a cache written 20 hours
        /// ago is refreshed, one written at 04:30 is not, and at 07:00 neither is.
        /// </summary>
        private bool NeedsUpdate(TimeSpan age)
        {
            if (age.TotalHours >= 26) //old cache
                return true;

            var now = DateTime.Now;
            var start = DateTime.Today.AddHours(4);

            // Outside the window a cache younger than 26 hours is left alone, even if it dates
            // from yesterday.
            if (now < start || now > start.AddSeconds(updatePeriod)) //It's outside the normal update period
                return false;

            //see if this Kiosk has passed its random update time
            var randomizedDateTime = start.AddSeconds(updateSeconds);
            // The age test stops a cache that was already refreshed inside today's window from
            // refreshing again before the window closes.
            if (now > randomizedDateTime && age.TotalSeconds > updatePeriod) //its time to update
                return true;

            return false;
        }

        /// <summary>
        /// Public entry point that skips the settings and age checks of RefreshIfNeeded.
        /// </summary>
        public async Task RefreshSubscriptionPlans()
        {
            await ForceRefreshSubscriptionPlan();
        }

        /// <summary>
        /// Delete cache containing subscription plans
        /// </summary>
        public void DeleteSubscriptionPlans()
        {
            _logger?.LogInfoWithSource("Deleting subscription plan cache");
            _persistentDataCacheService.Delete(this._cacheFileName);
        }

        /// <summary>
        /// Force a call to update the subscription plans cache
        /// </summary>
        private async Task ForceRefreshSubscriptionPlan()
        {
            _logger?.LogInfoWithSource("Started");

            // Rechecked here because RefreshSubscriptionPlans reaches this method without passing
            // through RefreshIfNeeded.
            if (!_kioskConfiguration.KioskClientSubscriptions.SubscriptionPlansActive)
            {
                _logger?.LogInfoWithSource("ProducutGroupSortOrderType is 0, deleting cache");
                _persistentDataCacheService.Delete(this._cacheFileName);
                return;
            }
            SubscriptionPlansData subscriptionPlansData = await GetProxySubscriptionPlans();
            // One of the proxy calls failed; returning without a write keeps the previous cache.
            if (subscriptionPlansData == null)
            {
                _logger?.LogInfoWithSource("No subscription plan and/or Brarito+ promo campaign ids were returned");
                return;
            }
            await this._persistentDataCacheService.Write<SubscriptionPlansData>(subscriptionPlansData, this._cacheFileName);
        }


        /// <summary>
        /// Fetches plans first, and promo campaigns only after plans succeed. It stamps the result
        /// with the current plan settings so RefreshIfNeeded can compare them later. If either call
        /// fails it returns null and discards any plans already copied.
        /// </summary>
        private async Task<SubscriptionPlansData> GetProxySubscriptionPlans()
        {
            SubscriptionPlansData subscriptionPlansData = new SubscriptionPlansData();
            APIResponse<GetProxySubscriptionPlanResponse> response = await _proxyApi.GetSubscriptionPlans();
            if (response != null && response.IsSuccessStatusCode)
            {
                subscriptionPlansData.CopyFrom(response.Response);
                subscriptionPlansData.Active = _kioskConfiguration.KioskClientSubscriptions.SubscriptionPlansActive;
                subscriptionPlansData.BrowseStarzSubscriptionPlan = _kioskConfiguration.KioskClientSubscriptions.BrowseStarzSubscriptionPlan;
                subscriptionPlansData.MyBagStarzSubscriptionPlan = _kioskConfiguration.KioskClientSubscriptions.MyBagStarzSubscriptionPlan;

                APIResponse<GetProxyBraritoPlusPromoCampaignsResponse> braritoPlusPromoCampaignResponse = await _proxyApi.GetBraritoPlusPromoCampaigns();
                if (braritoPlusPromoCampaignResponse != null && braritoPlusPromoCampaignResponse.IsSuccessStatusCode)
                {
                    subscriptionPlansData.CopyFrom(braritoPlusPromoCampaignResponse.Response);
                }
                else
                {
                    _logger.LogErrorWithSource("GetBraritoPlusPromoCampaigns was unsuccessful.");
                    subscriptionPlansData = null;
                }
            }
            else
            {
                _logger.LogErrorWithSource(response.Exception, "GetSubscriptionPlans was unsuccessful.");
                LogResponseErrors(response);
                subscriptionPlansData = null;
            }
            return subscriptionPlansData;
        }
        /// <summary>
        /// Logs each error code and message; a null or empty Errors list logs nothing.
        /// </summary>
        private void LogResponseErrors<T>(APIResponse<T> response)
        {
            if (response.Errors != null && response.Errors.Count > 0)
            {
                foreach (Error error in response.Errors)
                {
                    _logger.LogErrorWithSource($"Error code {error.Code} message {error.Message}");
                }
            }
        }

        /// <summary>
        /// Length of the daily refresh window in seconds, i.e. two hours starting at 04:00.
        /// </summary>
        static readonly int updatePeriod = 7200;
        /// <summary>
        /// Random offset into the window, chosen once per process. Random.Next excludes its upper
        /// bound, so the offset lies between 0 and 6899 seconds and the random time falls at least
        /// five minutes before the window ends.
        /// </summary>
        static readonly int updateSeconds = new Random().Next(0, updatePeriod - 300);
    }
}
