/*
 * In-memory map from a product group id to its related product group ids, first filled from the
 * data file when the cache is constructed. Additions never overwrite existing keys, and
 * RefreshCache swaps in a whole new map. GetAllPairs hands out the live dictionary, which the
 * service writes back to the file.
 */
using KioskClientService.API.App;
using Microsoft.Extensions.Logging;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace KioskClientService.API.Services.Products.MoreLikeThis
{
    public class MoreLikeThisCache : IMoreLikeThisCache
    {
        private ConcurrentDictionary<long, List<long>> _moreLikeThisItems;
        private IMoreLikeThisData _moreLikeThisData;
        private readonly ILogger<MoreLikeThisCache> _logger;

        public MoreLikeThisCache(IMoreLikeThisData moreLikeThisData, ILogger<MoreLikeThisCache> logger)
        {
            _moreLikeThisData = moreLikeThisData;
            _logger = logger;

            // Loads the file once at construction. A missing or unreadable file gives an empty
            // dictionary, not null.
            var moreLikeThisDataFileContent = _moreLikeThisData.GetFileContent();
            _moreLikeThisItems = moreLikeThisDataFileContent.Items;
        }

        public void AddToCache(long productGroupId, List<long> moreLikeThisTitles)
        {
            // TryAdd leaves an existing entry unchanged, so a duplicate id keeps its old list.
            _moreLikeThisItems.TryAdd(productGroupId, moreLikeThisTitles);
        }

        public void AddItemsToCache(ConcurrentDictionary<long, List<long>> itemsToAdd)
        {
            foreach (var itemToAdd in itemsToAdd)
            {
                _moreLikeThisItems.TryAdd(itemToAdd.Key, itemToAdd.Value);
            }

            _logger.LogInfoWithSource($"Successfully updated MoreLikeThisCache with new items. New Items: {itemsToAdd.ToJson()}", nameof(AddItemsToCache));
        }

        // Replaces the cache storage.
        public void RefreshCache(ConcurrentDictionary<long, List<long>> moreLikeThisMap)
        {
            // Clear empties the old dictionary object itself. Any reference earlier obtained from
            // GetAllPairs sees it empty before the new map is stored.
            _moreLikeThisItems.Clear();
            _moreLikeThisItems = moreLikeThisMap;
        }

        public bool ContainsItem(long productGroupId)
        {
            return _moreLikeThisItems.ContainsKey(productGroupId);
        }

        public int TotalCount()
        {
            return _moreLikeThisItems?.Count ?? 0;
        }

        public List<long> Get(long productGroupId)
        {
            // Check if productGroupId is in our cached items.
            if (!_moreLikeThisItems.ContainsKey(productGroupId))
            {
                // An unknown id yields an empty list. GetMLT turns that into a 404 response.
                return new List<long>();
            }

            return _moreLikeThisItems[productGroupId];
        }

        public ConcurrentDictionary<long, List<long>> GetAllPairs()
        {
            // Returns the live dictionary, not a copy, so later changes to the cache show through
            // it.
            return _moreLikeThisItems;
        }
    }
}
