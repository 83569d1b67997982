/*
 * Declares a cache that maps each product group id to a list of more-like-this title ids. It
 * offers add, replace, lookup and count operations, and a full snapshot, with maps passed as
 * ConcurrentDictionary.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace KioskClientService.API.Services.Products.MoreLikeThis
{
    public interface IMoreLikeThisCache
    {
        void AddToCache(long productGroupId, List<long> moreLikeThisTitles);
        void AddItemsToCache(ConcurrentDictionary<long, List<long>> itemsToAdd);

        void RefreshCache(ConcurrentDictionary<long, List<long>> moreLikeThisMap);

        bool ContainsItem(long productGroupId);

        int TotalCount();

        List<long> Get(long productGroupId);

        ConcurrentDictionary<long, List<long>> GetAllPairs();
    }
}
