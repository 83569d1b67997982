/*
 * Keeps partner-kiosk title quantities in the injected IMemoryCache, keyed by title id. Alongside
 * the cache it keeps a list of the ids it has written, so that ids no longer reported can be
 * evicted. Refresh replaces the whole set, Update rewrites or evicts only the ids it is asked
 * about, and Existing reads back which of the given ids have a positive quantity. All three share
 * one semaphore and wait at most two seconds for it. If that wait times out, the call returns
 * without touching the cache, and Existing then yields an empty list. Exceptions are logged and
 * never rethrown.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

namespace KioskClientService.API.Services.Dual
{
    internal class DualCacheService : IDualCacheService
    {
        /// <summary>
        /// Milliseconds each method waits for the semaphore before giving up.
        /// </summary>
        private const int _lockWait = 2000;
        /// <summary>
        /// Static, so every instance of this class shares it; a count of one lets only one caller
        /// at a time read or change _cache and _keys.
        /// </summary>
        private static readonly SemaphoreSlim _lock = new SemaphoreSlim(1, 1);

        private readonly IMemoryCache _cache;
        private readonly ILogger<DualCacheService> _logger;
        /// <summary>
        /// Title ids this service has put into the cache; Refresh compares against it to find ids
        /// that are no longer reported and must be removed.
        /// </summary>
        private readonly List<long> _keys = new List<long>();
        
        public DualCacheService(ILogger<DualCacheService> logger, IMemoryCache cache)
        {
            _logger = logger;
            _cache = cache;
        }

        public async Task Refresh(IDictionary<long, int> source)
        {
            try
            {
                // An empty source skips the whole refresh, so the existing entries stay in place.
                if (source.Any())
                {
                    var acquired = await _lock.WaitAsync(_lockWait);
                    if (acquired)
                    {
                        try
                        {
                            var newKeys = source.Keys.ToList();

                            // Example: tracked ids {1,2,3} and source {2:5, 4:0} give oldKeys
                            // {1,3}, which are evicted; 2 and 4 are then stored, and _keys ends as
                            // {2,4}.
                            var oldKeys = _keys.ToList();
                            oldKeys.RemoveAll(k => newKeys.Contains(k));
                            foreach (var dKey in oldKeys)
                            {
                                _keys.Remove(dKey);
                                _cache.Remove(dKey);
                            }

                            foreach (var nKey in newKeys)
                            {
                                // Entries are set with no expiration options. Zero quantities are
                                // stored too, and Existing filters them out.
                                _cache.Set(nKey, source[nKey]);
                            }

                            // Only ids not already tracked are added, so _keys holds no
                            // duplicates after repeated refreshes.
                            _keys.AddRange(newKeys.Where(k => !_keys.Contains(k)).ToList());

                            _logger.LogInfoWithSource("dual cache updated");
                        }
                        finally
                        {
                            _lock.Release();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _logger.LogErrorWithSource(e, "Exception refreshing dual cache");
            }
        }

        public async Task Update(IEnumerable<long> expected, IDictionary<long, int> actual)
        {
            try
            {
                var acquired = await _lock.WaitAsync(_lockWait);
                if (acquired)
                {
                    try
                    {
                        // Only ids in expected are touched. An expected id missing from actual is
                        // evicted, and ids in actual that were not expected are ignored. Example:
                        // expected {7,8} with actual {7:2} stores 7 as 2 and removes 8.
                        foreach (var e in expected)
                        {
                            if (actual.ContainsKey(e))
                            {
                                _cache.Set(e, actual[e]);
                                if (!_keys.Contains(e))
                                {
                                    _keys.Add(e);
                                }
                            }
                            else
                            {
                                _keys.Remove(e);
                                _cache.Remove(e);
                            }
                        }
                    }
                    finally
                    {
                        _lock.Release();
                    }
                }
            }
            catch (Exception e)
            {
                _logger.LogErrorWithSource(e, "Exception updating dual cache");
            }
        }

        public async Task<IEnumerable<long>> Existing(IEnumerable<long> expected)
        {
            var candidates = new List<long>();

            try
            {
                var acquired = await _lock.WaitAsync(_lockWait);
                if (acquired)
                {
                    try
                    {
                        foreach (var e in expected)
                        {
                            // An id that is not cached, or is cached with a quantity of zero or
                            // less, is left out; results keep the order of expected.
                            if (_cache.TryGetValue(e, out int quantity))
                            {
                                if (quantity > 0)
                                {
                                    candidates.Add(e);
                                }
                            }
                        }
                    }
                    finally
                    {
                        _lock.Release();
                    }
                }
            }
            catch (Exception e)
            {
                _logger.LogErrorWithSource(e, "Exception checking existing in dual cache");
            }

            return candidates;
        }
    }
}
