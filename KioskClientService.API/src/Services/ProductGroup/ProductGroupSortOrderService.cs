/*
 * Keeps a persisted copy of the product group sort order for the configured sort order type,
 * fetched from the inventory API. RefreshIfNeeded decides whether to refetch from the cached
 * wrapper's data and its Modified time. ForceRefreshSortOrder does the fetch and write, and
 * GetSortOrder reads the cache back. A configured type of 0 turns the feature off: both refresh
 * paths delete the cache instead of fetching. A failed fetch leaves any existing cache in place.
 */
using System;
using System.Threading.Tasks;
using KioskClientService.API.App;
using KioskClientService.API.Services.App;
using KioskClientService.API.Services.Configuration;
using KioskClientService.API.Services.Inventory.API;
using Microsoft.Extensions.Logging;

namespace KioskClientService.API.Services.ProductGroup
{
    public class ProductGroupSortOrderService : IProductGroupSortOrderService
    {
        private IInventoryApiClient _inventoryClient;
        private ILogger<ProductGroupSortOrderService> _logger;
        private IPersistentDataCacheService _persistentDataCacheService;
        private IKioskConfiguration _kioskConfiguration;

        /// <summary>
        /// All reads, writes and deletes use this one cache key, so only one sort order is stored
        /// at a time.
        /// </summary>
        private string _cacheFileName
        {
            get
            {
                return "ProductGroupSortOrder";
            }
        }

        /// <summary>
        /// Read from configuration on every access, so a configuration change takes effect on the
        /// next call.
        /// </summary>
        private int _productGroupSortOrderType
        {
            get
            {
                return _kioskConfiguration.KioskClientDefault.ProductGroupSortOrderType;
            }
        }

        public ProductGroupSortOrderService(IInventoryApiClient inventoryApiClient, ILogger<ProductGroupSortOrderService> logger, IPersistentDataCacheService persistentDataCacheService, IOptionsSnapshotKioskConfiguration optionsSnapshotKioskConfiguration)
        {
            _inventoryClient = inventoryApiClient;
            _logger = logger;
            _persistentDataCacheService = persistentDataCacheService;
            _kioskConfiguration = optionsSnapshotKioskConfiguration;
        }

        public async Task<ProductGroupSortOrder> GetSortOrder()
        {
            var productGroupSortOrderWrapper = await _persistentDataCacheService.Read<ProductGroupSortOrder>(_cacheFileName);
            // Callers always get an object back. If nothing is cached they get an empty
            // ProductGroupSortOrder instead of null.
            if (productGroupSortOrderWrapper == null || productGroupSortOrderWrapper.Data == null)
            {
                _logger?.LogInfoWithSource($"Cache is not set");
                return new ProductGroupSortOrder();
            }

            return productGroupSortOrderWrapper.Data;
        }

        // This function will simply do nothing if no refresh is needed but
        // will refresh the cache if no cache exists, if the cache is from a different SortOrderType,
        // or the cache is from before today.
        public async Task RefreshIfNeeded()
        {
            _logger?.LogInfoWithSource($"Started");

            // Checked before the cache is read, so with type 0 the cache is removed even when it
            // is fresh.
            if (_productGroupSortOrderType == 0)
            {
                _logger?.LogInfoWithSource($"ProducutGroupSortOrderType is 0, deleting cache");
                _persistentDataCacheService.Delete(_cacheFileName);
                return;
            }

            var productGroupSortOrderWrapper = await _persistentDataCacheService.Read<ProductGroupSortOrder>(_cacheFileName);
            if (productGroupSortOrderWrapper == null || productGroupSortOrderWrapper.Data == null)
            {
                _logger?.LogInfoWithSource($"Cache is not set - refreshing");
                await ForceRefreshSortOrder();
            }
            else if (productGroupSortOrderWrapper.Data.SortOrderType != _productGroupSortOrderType)
            {
                // Catches a configuration change. For example, a cache written for type 1 is
                // replaced once the configured type becomes 2, even if it was written today.
                _logger?.LogInfoWithSource($"SortOrderType is different from current cache {productGroupSortOrderWrapper.Data.SortOrderType} - refreshing");
                await ForceRefreshSortOrder();
            }
            else if(productGroupSortOrderWrapper.Modified < DateTime.Today)
            {
                // Compares against midnight today. A cache modified yesterday at 23:59 is
                // refreshed, and one modified today at 00:01 is kept.
                _logger?.LogInfoWithSource($"Cache is from ealier than today {productGroupSortOrderWrapper.Modified} - refreshing");
                await ForceRefreshSortOrder();
            }
        }

        public async Task RefreshSortOrder()
        {
            // Skips the staleness checks but still honours the type-0 rule inside
            // ForceRefreshSortOrder.
            await ForceRefreshSortOrder();
        }

        public void DeleteSortOrder()
        {
            _logger?.LogInfoWithSource($"Deleting cache");
            _persistentDataCacheService.Delete(_cacheFileName);
        }

        /// <summary>
        /// Repeats the type-0 check because RefreshSortOrder calls this directly without going
        /// through RefreshIfNeeded.
        /// </summary>
        private async Task ForceRefreshSortOrder()
        {
            _logger?.LogInfoWithSource($"Started");

            if (_productGroupSortOrderType == 0)
            {
                _logger?.LogInfoWithSource($"ProducutGroupSortOrderType is 0, deleting cache");
                _persistentDataCacheService.Delete(_cacheFileName);
                return;
            }

            var pgo = await GetProductGroupSortOrder();
            // A null result means the API call failed or returned no orders. Returning here keeps
            // the previous cache untouched.
            if (pgo == null)
            {
                _logger?.LogInfoWithSource($"No sort order was returned");
                return;
            }

            await _persistentDataCacheService.Write(pgo, _cacheFileName);
        }

        private async Task<ProductGroupSortOrder> GetProductGroupSortOrder()
        {
            // Starts from a new object so that only data copied from a successful response is
            // returned.
            ProductGroupSortOrder response = new ProductGroupSortOrder();

            var pgo = await _inventoryClient.GetProductGroupOrder(_productGroupSortOrderType);
            // All three conditions must hold: a response, a success status and at least one sort
            // order entry. Otherwise the method returns null.
            if (pgo != null && pgo.IsSuccessStatusCode && pgo.Response.ProductGroupSortOrders.Count > 0)
            {
                response.CopyFrom(pgo.Response);
            }
            else
            {
                // The exception argument is null when no response object came back at all.
                _logger.LogErrorWithSource(pgo?.Exception, $"GetProductGroupOrder was unsuccessful.");
                if (pgo != null)
                {
                    LogResponseErrors(pgo);
                }
                response = null;
            }

            return response;
        }

        /// <summary>
        /// Writes one error log line per API error. It logs nothing when Errors is null or empty.
        /// </summary>
        private void LogResponseErrors<T>(APIResponse<T> response)
        {
            if (response.Errors != null && response.Errors.Count > 0)
            {
                foreach (Error error in response.Errors)
                {
                    _logger.LogErrorWithSource("Error code " + error.Code + " message " + error.Message);
                }
            }
        }
    }
}
