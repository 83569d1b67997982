/*
 * Declares the stored more-like-this data: its content and the time that content expires. It has
 * two ways to replace everything, one that sets a new expiry time and one that keeps the current
 * expiry.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace KioskClientService.API.Services.Products.MoreLikeThis
{
    public interface IMoreLikeThisData
    {
        DateTime FileContentExpireTime { get; }

        MoreLikeThisDataFileContent GetFileContent();

        void RefreshAll(ConcurrentDictionary<long, List<long>> moreLikeThisTitleMapping, DateTime nextFullRefreshDate);
        void RefreshAllWithCurrentExpireTime(ConcurrentDictionary<long, List<long>> moreLikeThisTitleMapping);
    }
}
