/*
 * Answers questions about a partner kiosk's stock by asking the proxy API for title counts and
 * keeping the answers in the shared dual cache. Refresh requests counts for the partner kiosk with
 * no title filter and replaces the cache with them. UpdateTitles requests only the given titles,
 * updates just those cache entries and returns the counts. InStockInOther makes no API call and
 * answers from whatever the other two left in the cache. Each method catches exceptions, logs them
 * and returns its response object rather than throwing.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;
using KioskClientService.API.Services.ProxyApi;
using KioskClientService.API.Services.Inventory.Models;
using System.Net;
using KioskClientService.API.App;
using System.Collections.Generic;

namespace KioskClientService.API.Services.Dual
{
    internal class DualService : IDualService
    {
        private readonly IDualCacheService _cache;
        private readonly ILogger<DualService> _logger;
        private readonly IProxyApi _api;

        /// <summary>
        /// Supplies this kiosk's own id, which is sent as SourceKioskId in each request.
        /// </summary>
        private readonly IStoreService _store;

        public DualService(ILogger<DualService> logger, IProxyApi api, IStoreService store, IDualCacheService cache)
        {
            _logger = logger;
            _api = api;
            _cache = cache;

            _store = store;
        }

        public async Task<RefreshResponse> Refresh(long dualKioskId)
        {
            var response = new RefreshResponse();

            try
            {
                // get inventory counts of all titles
                var messageId = Guid.NewGuid();
                _logger.LogInfoWithSource($"refreshing dual kiosk inventory for partner kiosk: {dualKioskId}, messageid: {messageId}");
                var kioskTitlesPayload = new KiosksAndTitlesPayload
                {
                    MessageId = messageId,
                    SourceKioskId = _store.KioskId
                };
                // TitleIds is left empty in this request, unlike in UpdateTitles.
                kioskTitlesPayload.KioskIds.Add(dualKioskId);

                var result = await _api.KioskTitlesCount(kioskTitlesPayload);;
                if (result == null)
                {
                    response.StatusCode = HttpStatusCode.InternalServerError;
                    response.Error = $"No response from KioskTitlesCount api";
                }
                else
                {
                    // A non-OK status is copied to the response, together with the first error's
                    // code and message.
                    if(result.StatusCode != HttpStatusCode.OK)
                    {
                        response.StatusCode = result.StatusCode;
                        var error = result.Errors.FirstOrDefault();
                        response.Error = $"{error.Code}:{error.Message}";
                    }
                    else
                    {
                        // Only the first entry is read, since the request names a single kiosk; a
                        // null list is treated the same as an empty one.
                        var ktc = result.Response.KioskTitlesCount?.FirstOrDefault();
                        if(ktc == null)
                        {
                            // dual kiosk is not installed, so no inventory
                            _logger.LogErrorWithSource("No results returned from the KioskTitlesCount call");
                            // Treated as success with nothing cached, so the cache keeps its
                            // previous contents.
                            response.StatusCode = HttpStatusCode.OK;
                        }
                        else
                        {
                            if (ktc.TitlesCount.Any())
                            {
                                _logger.LogInfoWithSource($"returned {ktc.TitlesCount.Count} titles");
                                // Cache failures and lock timeouts are handled inside
                                // DualCacheService, so they do not change this response.
                                await _cache.Refresh(ktc.TitlesCount);
                            }
                            else
                            {
                                // dual kiosk is not correctly installed, so no inventory
                                _logger.LogErrorWithSource("No title counts returned from the KioskTitlesCount call");
                                // An empty count list is reported as an error, unlike a missing
                                // kiosk entry above, and in both cases the cache is left
                                // unchanged.
                                response.StatusCode = HttpStatusCode.InternalServerError;
                                response.Error = $"No title counts returned from the KioskTitlesCount call";
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and reported as an internal server error.
                _logger.LogErrorWithSource(ex, $"Unhandled exception in Refresh");
                response.StatusCode = HttpStatusCode.InternalServerError;
                response.Error = $"Unhandled exception in Refresh: {ex.Message}";
            }

            return response;
        }

        public async Task<UpdateTitlesResponse> UpdateTitles(long dualKioskId, IEnumerable<long> titleIds)
        {
            var response = new UpdateTitlesResponse();

            try
            {
                // get inventory counts of the given titles
                var messageId = Guid.NewGuid();
                _logger.LogInfoWithSource($"refreshing dual kiosk inventory for partner kiosk: {dualKioskId}, titles: {string.Join(',', titleIds)}, messageid: {messageId}");

                var kioskTitlesPayload = new KiosksAndTitlesPayload
                {
                    MessageId = messageId,
                    SourceKioskId = _store.KioskId
                };
                kioskTitlesPayload.KioskIds.Add(dualKioskId);
                // titleIds is enumerated for the log line, this payload and the cache update, so
                // it must yield the same ids each time.
                kioskTitlesPayload.TitleIds.AddRange(titleIds);

                var result = await _api.KioskTitlesCount(kioskTitlesPayload); ;
                if (result == null)
                {
                    response.StatusCode = HttpStatusCode.InternalServerError;
                    response.Error = $"No response from KioskTitlesCount api";
                }
                else
                {
                    if (result.StatusCode != HttpStatusCode.OK)
                    {
                        response.StatusCode = result.StatusCode;
                        var error = result.Errors.FirstOrDefault();
                        response.Error = $"{error.Code}:{error.Message}";
                    }
                    else
                    {
                        var ktc = result.Response.KioskTitlesCount?.FirstOrDefault();
                        if (ktc == null)
                        {
                            _logger.LogErrorWithSource($"no titles returned");
                        }
                        else
                        {
                            _logger.LogInfoWithSource($"returned {ktc.TitlesCount.Count} titles");

                            // Passing titleIds rather than the returned keys means requested
                            // titles that came back without a count are evicted from the cache.
                            await _cache.Update(titleIds, ktc.TitlesCount);
                            // The response carries every count the API returned, including any
                            // title that was not requested, even though the cache ignores those.
                            foreach(var t in ktc.TitlesCount)
                            {
                                response.TitlesCount.Add(t.Key, t.Value);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike Refresh, this catch only logs; the response is returned with whatever was
                // set before the exception.
                _logger.LogErrorWithSource(ex, $"Unhandled exception in UpdateTitles");
            }

            return response;
        }

        public async Task<InStockInOtherResponse> InStockInOther(IEnumerable<long> titleIds)
        {
            var response = new InStockInOtherResponse();

            try
            {
                _logger.LogInfoWithSource("checking if following title ids are in stock in partner kiosk: " + string.Join(',', titleIds));

                // Reads only the cache, so results are as current as the last Refresh or
                // UpdateTitles; a lock timeout yields an empty list.
                var candidateIds = await _cache.Existing(titleIds);
                _logger.LogInfoWithSource("the following title ids are in stock in partner kiosk: " + string.Join(',', candidateIds));
               
                response.InStock.AddRange(candidateIds);
            }
            catch (Exception ex)
            {
                _logger.LogErrorWithSource(ex, $"Unhandled exception in InStockInOther");
            }

            return response;
        }
    }
}
