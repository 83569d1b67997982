using KioskClientService.API.App;
using KioskClientService.API.Services.Configuration;
using KioskClientService.API.Services.ProductGroup;
using KioskClientService.API.Services.Products.ProductReelsApi;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.Products.MoreLikeThis
{
    public class MoreLikeThisService : IMoreLikeThisService
    {
        private readonly IMoreLikeThisData _moreLikeThisData;
        private readonly IProductReelsApiClient _productReelsApiClient;
        private readonly IKioskConfiguration _kioskConfiguration;
        private readonly ILogger<MoreLikeThisService> _logger;
        private IMoreLikeThisCache _moreLikeThisCache;
        
        public MoreLikeThisService(IMoreLikeThisData moreLikeThisData,
                                   IMoreLikeThisCache moreLikeThisCache, 
                                   IProductReelsApiClient productReelsApiClient,
                                   IOptionsSnapshotKioskConfiguration optionsSnapshotKioskConfiguration,
                                   ILogger<MoreLikeThisService> logger)
        {
            _moreLikeThisData = moreLikeThisData;
            _moreLikeThisCache = moreLikeThisCache;
            _productReelsApiClient = productReelsApiClient;
            _kioskConfiguration = optionsSnapshotKioskConfiguration;
            _logger = logger;
        }

        public GetMoreLikeThisResponse GetMLT(long productGroupId)
        {
            _logger.LogInfoWithSource($"Getting more like this from cache for {productGroupId}", nameof(GetMLT));
            GetMoreLikeThisResponse response = new GetMoreLikeThisResponse();
            response.MoreLikeThis = _moreLikeThisCache.Get(productGroupId);

            if (!response.MoreLikeThis.Any())
            {
                _logger.LogInfoWithSource($"productGroupId: {productGroupId} not in cached data.", nameof(GetMLT));
                response.Success = false;
                response.StatusCode = 404;
            }
            else
            {
                _logger.LogInfoWithSource($"Found productGroupId: {productGroupId} in cached data, returning more like this.", nameof(GetMLT));
            }

            return response;
        }

        public async Task RefreshMoreLikeThisAsync(ScrubbedProductGroupIds productGroupIds)
        {
            // This runs before any API call, so invalid ids are rejected before anything is
            // fetched.
            productGroupIds.VerifyNoInvalidProductGroupIds();

            _logger.LogInfoWithSource($"Total received productGroupIds: {productGroupIds.Count}.", nameof(RefreshMoreLikeThisAsync));

            // If the file expire time has passed or the cache is empty, we call PRAPI for all product groups again.
            if (_moreLikeThisData.FileContentExpireTime < DateTime.Now || _moreLikeThisCache.TotalCount() < 1)
            {
                _logger.LogInfoWithSource($"FileContentExpireTime was {_moreLikeThisData.FileContentExpireTime.Date}. " +
                    $"FullRefresh time has arrived, will update whole morelikethis data file.", nameof(RefreshMoreLikeThisAsync));

                // Sends every id in one bulk request.
                ConcurrentDictionary<long, List<long>> receivedMltDataFromProductReelsApi = await _productReelsApiClient.MoreLikeThisBulkAsync(productGroupIds);

                // Do not update file if no data was delivered from PRAPI. If it is because of a temporary error, we will call it again on the next run.
                if (ShouldUpdateCacheAndFile(receivedMltDataFromProductReelsApi))
                {
                    _logger.LogInfoWithSource($"Doing full refresh to morelikethis data.", nameof(RefreshMoreLikeThisAsync));
                    // Update in-memory morelikethis pairs
                    _moreLikeThisCache.RefreshCache(receivedMltDataFromProductReelsApi);

                    // Update morelikethis data file
                    DateTime nextFullRefreshDate = DateTime.Today.AddDays(_kioskConfiguration.KioskClientDefault.MoreLikeThisDataRefreshFrequency);
                    _moreLikeThisData.RefreshAll(receivedMltDataFromProductReelsApi, nextFullRefreshDate);
                    _logger.LogInfoWithSource($"Next full refresh morelikethis data will be at: {nextFullRefreshDate.Date}", nameof(RefreshMoreLikeThisAsync));
                }
            }
            else
            {
                _logger.LogInfoWithSource($"Refresh date for morelikethis data hasn't come yet. Checking if we have any missing items in the file.", nameof(RefreshMoreLikeThisAsync));
                await HandleMissingItemsAsync(productGroupIds);
            }
        }

        // This function checks the given productGroupIds against the MoreLikeThis cache and if it finds missing values, it calls
        // bulkmorelikethis API method for those productGroupIds and update cache and file.
        private async Task HandleMissingItemsAsync(List<long> productGroupIds)
        {
            List<long> missingProducGroupIds = new List<long>();

            foreach (var productGroupId in productGroupIds)
            {
                if (!_moreLikeThisCache.ContainsItem(productGroupId))
                {
                    missingProducGroupIds.Add(productGroupId);
                }
            }

            if (missingProducGroupIds.Any())
            {
                _logger.LogInfoWithSource($"Found missing items from MLT data. Missing Items: {String.Join(',', missingProducGroupIds)}", nameof(HandleMissingItemsAsync));
                ConcurrentDictionary<long, List<long>> missingItemsWithMoreLikeThis = await _productReelsApiClient.MoreLikeThisBulkAsync(missingProducGroupIds);

                // Do not update file if no data was delivered from PRAPI. If it is because of a temporary error, we will call it again ASAP.
                if (ShouldUpdateCacheAndFile(missingItemsWithMoreLikeThis))
                {
                    _moreLikeThisCache.AddItemsToCache(missingItemsWithMoreLikeThis);

                    // The whole cache is written back, so the file stays in step with memory.
                    _moreLikeThisData.RefreshAllWithCurrentExpireTime(_moreLikeThisCache.GetAllPairs());
                }
            }
            else
            {
                _logger.LogInfoWithSource($"There is no new item added to the kiosk. No need to update MoreLikeThisData or cache.", nameof(HandleMissingItemsAsync));
            }
        }

        /// <summary>
        /// A non-empty result is the sole criterion; partial results are still applied.
        /// </summary>
        private bool ShouldUpdateCacheAndFile(ConcurrentDictionary<long, List<long>> receivedMltDataFromProductReelsApi)
        {
            bool shouldUpdateCacheAndFile = true;

            // Do not update file if no data was delivered from PRAPI. If it is because of a temporary error, we will call it again ASAP.
            if (!receivedMltDataFromProductReelsApi.Any())
            {
                _logger.LogInfoWithSource($"Didn't get any results from productReelsApi. Will not update MoreLikeThisCache or MoreLikeThisData file.", nameof(ShouldUpdateCacheAndFile));
                shouldUpdateCacheAndFile = false;
            }

            return shouldUpdateCacheAndFile;
        }
    }
}
