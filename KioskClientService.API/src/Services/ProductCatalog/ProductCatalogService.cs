/*
 * Serves product details by title id from a persisted cache named ProductCatalog, filling it from
 * the proxy API on demand. ProductsByTitleIds first calls UpdateMissing, which drops entries older
 * than seven days, fetches only the ids not cached and writes the merged list sorted by TitleId.
 * GetProducts then reads the cache again and returns the matches. RemoveTitleCache deletes one
 * title's entry and reports OK or NotFound. The public methods catch exceptions, log them and
 * return an InternalServerError response instead of throwing.
 */
using KioskClientService.API.App;
using KioskClientService.API.Services.ProxyApi;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Coravel.Scheduling.Schedule.Interfaces;
using Microsoft.Extensions.Caching.Memory;
using KioskClientService.API.Services.App;
using KioskClientService.API.Services.Configuration;

namespace KioskClientService.API.Services.ProductCatalog
{
    internal class ProductCatalogService : IProductCatalogService
    {
        private readonly ILogger<IProductCatalogService> _logger;
        private readonly IProxyApi _proxyApi;
        private readonly IStoreService _store;
        private IPersistentDataCacheService _persistentDataCacheService;

        private string _cacheProductFileName => "ProductCatalog";

        public ProductCatalogService(
            ILogger<IProductCatalogService> logger,
            IStoreService store,
            IProxyApi proxy,
            IPersistentDataCacheService persistentDataCacheService)
        {
            _logger = logger;
            _store = store;
            _proxyApi = proxy;
            _persistentDataCacheService = persistentDataCacheService;
        }

        public async Task<ApiBaseResponse> RemoveTitleCache(long titleId)
        {
            try
            {
                var success = await RemoveProductCache(titleId);

                return new ApiBaseResponse()
                {
                    StatusCode = success ? HttpStatusCode.OK : HttpStatusCode.NotFound
                };
            }
            catch (Exception e)
            {
                _logger.LogErrorWithSource(e, "Unhandled exception");
                return new ProductByTitleIdsResponse()
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    Error = "Internal Service Error"
                };
            }
        }

        public async Task<ProductByTitleIdsResponse> ProductsByTitleIds(ProductByTitleIdsRequest request)
        {
            try
            {
                var response = new ProductByTitleIdsResponse() { StatusCode = HttpStatusCode.OK };

                // Must run before GetProducts, because GetProducts reads the cache from storage
                // and only sees titles that UpdateMissing has written.
                await UpdateMissing(request.TitleIds);

                response.Products = await GetProducts(request.TitleIds);

                return response;
            }
            catch (Exception e)
            {
                _logger.LogErrorWithSource(e, "Unhandled exception");
                return new ProductByTitleIdsResponse()
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    Error = "Internal Service Error"
                };
            }
        }

        private async Task<List<Product>> GetProducts(List<long> titleIds)
        {
            var collection = await _persistentDataCacheService.Read<ProductData>(_cacheProductFileName, true, true);

            // A missing cache gives an empty list rather than null.
            if (collection == null || collection.Data == null)
                return new List<Product>();

            // The join keeps only requested titles that are cached, so titles the proxy never
            // returned are absent and the count can be below the request; a duplicated id such as
            // 5,5 returns product 5 twice.
            var product = collection.Data.Products
                .Join(titleIds, p => p.Product.TitleId, t => t, (p, t) => p.Product)
                .ToList();

            _logger.LogInfoWithSource($"GetProducts returning: {product.Count} cached products out of {titleIds.Count} requested");

            return product;
        }

        private async Task UpdateMissing(List<long> titleIds)
        {
            var collection = await _persistentDataCacheService.Read<ProductData>(_cacheProductFileName, true, true);
            // A missing cache or missing data is treated as an empty list.
            var wrapperProducts = collection?.Data?.Products ?? new List<ProductWrapper>();

            // Expired entries are removed only from this in-memory list; storage changes only if a
            // write happens below, which is skipped when no ids are missing.
            var toRemove = wrapperProducts
                    .Where(wp => wp.DownloadedOn < DateTime.Now.AddDays(-7))
                    .ToList();

            if (toRemove.Count > 0)
            {
                _logger.LogInfoWithSource($"Removing: {toRemove.Count} products because they where downloaded more than 7 days ago.");
                toRemove.ForEach(wp => wrapperProducts.Remove(wp));
            }

            var cachedIds = wrapperProducts.Join(titleIds, p => p.Product.TitleId, t => t, (p, t) => t).ToList();

            // Except also removes duplicates, so a request for 5,5,7 with 5 cached gives missing
            // ids [7].
            var missingIds = titleIds.Except(cachedIds).ToList();
            _logger.LogInfoWithSource($"Found: {missingIds.Count} products");

            if (missingIds.Count == 0)
                return;

            // A failed proxy call gives an empty list, so nothing is added and the write keeps
            // only the entries that are still fresh.
            var products = await GetProductsByTitleIds(missingIds);
            var newProducts = products.ToProductWraper();

            // New products come first here, but the list is re-sorted by TitleId before it is
            // written.
            newProducts.AddRange(wrapperProducts);

            await _persistentDataCacheService.Write(new ProductData()
            {
                Products = newProducts.OrderBy(p => p.Product.TitleId).ToList()
            }, _cacheProductFileName);
        }

        private async Task<List<Product>> GetProductsByTitleIds(List<long> titleIds)
        {
            _logger.LogInfoWithSource("Requesting " + string.Join(",", titleIds) + " from proxy" );
            // Each proxy request carries the kiosk id and a new Guid.
            var response = await _proxyApi.PostProductsByTitleIds(_store.KioskId, Guid.NewGuid(), titleIds);

            if (response.IsSuccessStatusCode)
                return response.Response.Products;

            return new List<Product>();
        }

        private async Task<bool> RemoveProductCache(long titleId)
        {
            _logger.LogInfoWithSource($"Removing title: {titleId} from cache");

            var collection = await _persistentDataCacheService.Read<ProductData>(_cacheProductFileName, true, true);

            var products = collection?.Data?.Products ??
                new List<ProductWrapper>();

            if (!products.Any())
            {
                _logger.LogInfoWithSource($"Title: {titleId} not found in cache because there is no cache");
                return false;
            }

            // Only the first entry with this title is removed.
            var toRemove = products.FirstOrDefault(p => p.Product.TitleId == titleId);

            if (toRemove == null)
            {
                _logger.LogInfoWithSource($"Title: {titleId} not found in cache, skipping removal");
                return false;
            }

            // collection.Data is non-null here, because the non-empty list came from it.
            collection.Data.Products.Remove(toRemove);

            await _persistentDataCacheService.Write(collection.Data, _cacheProductFileName);

            return true;
        }
    }
}
