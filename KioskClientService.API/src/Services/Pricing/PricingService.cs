/*
 * Keeps three pricing lists (default rental, rental by price and purchase by price) in a
 * persistent cache, fetching them from the proxy API by kiosk id and answering per-product price
 * lookups from the cached copies. The *IfNeeded methods read each cache entry, turn its Modified
 * time into an age and ask NeedsUpdate. NeedsUpdate allows a refresh inside a daily 4 AM to 6 AM
 * window after a random offset or, for entries 26 hours or older, once that list's next-refresh
 * time has passed. Each Refresh* call moves its list's next-refresh time forward by the configured
 * interval before contacting the API. The random offset and the next-refresh times are static, so
 * all instances share them. Lookups combine the cached lists through ProductPricing.Load and then
 * repair or reject invalid prices.
 */
using KioskClientService.API.App;
using KioskClientService.API.Services.App;
using KioskClientService.API.Services.Configuration;
using KioskClientService.API.Services.ProxyApi;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.Pricing
{
    /// <summary>
    /// Service for managing pricing and refresh
    /// </summary>
    public class PricingService : IPricingService
    {
        // 2 hours in seconds
        private static int updatePeriod = 7200;
        // generate a random number between 
        // now and updatePeriod - 5 minutes. 
        // This will give the update window and 
        // provide for some randomness
        private static int updateSeconds = new Random().Next(0, updatePeriod - (5 * 60));

        #region private properties

        /// <summary>
        /// the stricter rules that are for general application not specifically tied
        /// to a certain store
        /// </summary>
        private string _cachePricingDefaultFileName
        {
            // Cache key for the default pricing entry, used by its refresh, read and delete; the
            // three keys must differ so the entries do not overwrite each other.
            get { return "PricingDefault"; }
        }

        /// <summary>
        /// The less strict rules that are specifically tied to a store
        /// </summary>
        private string _cachePricingRentalByPriceFileName
        {
            // Cache key for the rental-by-price entry, written by RefreshRentalPricingByPrice and
            // read and deleted under the same name.
            get { return "PricingRentalByPrice"; }
        }

        /// <summary>
        /// The less strict rules that are specifically tied to a store
        /// </summary>
        private string _cachePricingPurchaseByPriceFileName
        {
            // Cache key for the purchase-by-price entry, written by RefreshPurchasePricingByPrice
            // and read and deleted under the same name.
            get { return "PricingPurchaseByPrice"; }
        }

        #endregion

        #region ctor

        /// <summary>
        /// create an instance of the pricing service
        /// </summary>
        /// <param name="proxyApi"></param>
        /// <param name="logger"></param>
        /// <param name="persistentDataCacheService"></param>
        /// <param name="kioskConfiguration"></param>
        /// <param name="storeService"></param>
        public PricingService(
            IProxyApi proxyApi,
            ILogger<PricingService> logger,
            IPersistentDataCacheService persistentDataCacheService,
            IOptionsSnapshotKioskConfiguration kioskConfiguration,
            IStoreService storeService)
        {
            _proxyApi = proxyApi;
            _logger = logger;
            _persistentDataCacheService = persistentDataCacheService;
            _storeService = storeService;
            _kioskConfiguration = kioskConfiguration;
            // Must run after the assignments because it reads _kioskConfiguration. The
            // next-refresh fields are static, so only the first instance created while they are
            // unset picks the random start time; later instances keep it.
            InitializeNextRefreshValues();
        }

        #endregion

        #region public methods

        /// <summary>
        /// used by the background task to initiate a refresh
        /// if the cache is up to date nothing happens
        /// </summary>
        /// <returns></returns>
        public async Task RefreshIfNeeded()
        {
            // The logged time is today at 4 AM plus the process-wide random offset. It is the
            // earliest moment in the daily window at which NeedsUpdate lets a cache younger than
            // 26 hours refresh.
            _logger?.LogInfoWithSource($"Started with random refresh time of {DateTime.Today.AddHours(4).AddSeconds(updateSeconds)}");
            // The three lists are checked in sequence, each against its own next-refresh time, so
            // one list refreshing does not force the others; an exception in one check stops the
            // later ones.
            await RefreshDefaultPricingIfNeeded();
            await RefreshRentalPricingByPriceIfNeeded();
            await RefreshPurchasdePricingByPriceIfNeeded();
        }

        /// <summary>
        /// Reads the cached default pricing, derives its age and calls the API only when
        /// NeedsUpdate agrees. A missing wrapper or missing Data counts as no cache, which always
        /// triggers a refresh.
        /// </summary>
        public async Task RefreshDefaultPricingIfNeeded()
        {
            PersistentDataWrapper<DefaultPricingData> read = await _persistentDataCacheService.Read<DefaultPricingData>(_cachePricingDefaultFileName, true, true);
            PersistentDataWrapper<DefaultPricingData> resp = read;
            string logText;
            TimeSpan? cacheAge;
            bool readFailed = resp == null;
            bool dataInvalid = resp?.Data == null;
            // Used only in the log line below; when data exists it embeds the stored Modified
            // timestamp.
            logText = ((readFailed || dataInvalid) ? "not set" : $"from ealier than today {resp.Modified}");
            TimeSpan? timeSpan;
            if (!readFailed && !dataInvalid)
            {
                DateTime? modified = resp?.Modified;
                // Age is now minus the stored write time. For example, data written yesterday at
                // 5:10 and checked today at 5:30 is about 24h20m old, under the 26-hour cutoff, so
                // the daily window decides.
                timeSpan = DateTime.Now - modified;
            }
            else
            {
                // A null age tells NeedsUpdate there is no usable cache.
                timeSpan = null;
            }
            cacheAge = timeSpan;
            // check the cache and see if this data has been
            // cached within the last 24 hours
            if (NeedsUpdate(cacheAge, _defaultPricingNextRefresh))
            {
                _logger?.LogInfoWithSource("Cache is " + logText + " - refreshing");
                await RefreshDefaultPricing();
            }
        }

        /// <summary>
        /// Same flow as RefreshDefaultPricingIfNeeded, but for the rental-by-price entry and its
        /// own next-refresh time.
        /// </summary>
        public async Task RefreshRentalPricingByPriceIfNeeded()
        {
            PersistentDataWrapper<RentalPricingByPriceData> read = await _persistentDataCacheService.Read<RentalPricingByPriceData>(_cachePricingRentalByPriceFileName, true, true);
            PersistentDataWrapper<RentalPricingByPriceData> resp = read;
            string logText;
            TimeSpan? cacheAge;
            bool readFailed = resp == null;
            bool dataInvalid = resp?.Data == null;
            logText = ((readFailed || dataInvalid) ? "not set" : $"from ealier than today {resp.Modified}");
            TimeSpan? timeSpan;
            if (!readFailed && !dataInvalid)
            {
                DateTime? modified = resp?.Modified;
                timeSpan = DateTime.Now - modified;
            }
            else
            {
                timeSpan = null;
            }
            cacheAge = timeSpan;
            // check the cache and see if this data has been
            // cached within the last 24 hours
            if (NeedsUpdate(cacheAge, _rentalPricingNextRefresh))
            {
                _logger?.LogInfoWithSource("Cache is " + logText + " - refreshing");
                await RefreshRentalPricingByPrice();
            }
        }

        /// <summary>
        /// Same flow as RefreshDefaultPricingIfNeeded, but for the purchase-by-price entry and its
        /// own next-refresh time.
        /// </summary>
        public async Task RefreshPurchasdePricingByPriceIfNeeded()
        {
            PersistentDataWrapper<PurchasePricingByPriceData> read = await _persistentDataCacheService.Read<PurchasePricingByPriceData>(_cachePricingPurchaseByPriceFileName, true, true);
            PersistentDataWrapper<PurchasePricingByPriceData> resp = read;
            string logText;
            TimeSpan? cacheAge;
            bool readFailed = resp == null;
            bool dataInvalid = resp?.Data == null;
            logText = ((readFailed || dataInvalid) ? "not set" : $"from ealier than today {resp.Modified}");
            TimeSpan? timeSpan;
            if (!readFailed && !dataInvalid)
            {
                DateTime? modified = resp?.Modified;
                timeSpan = DateTime.Now - modified;
            }
            else
            {
                timeSpan = null;
            }
            cacheAge = timeSpan;
            // check the cache and see if this data has been
            // cached within the last 24 hours
            if (NeedsUpdate(cacheAge, _purchasePricingNextRefresh))
            {
                _logger?.LogInfoWithSource("Cache is " + logText + " - refreshing");
                await RefreshPurchasePricingByPrice();
            }
        }

        /// <summary>
        /// refresh rental and purchase pricing
        /// called by the background task
        /// </summary>
        /// <returns></returns>
        public async Task RefreshPricing()
        {
            // Refreshes all three lists unconditionally, bypassing NeedsUpdate; each call still
            // moves its list's next-refresh time forward.
            _logger?.LogInfoWithSource("Started");
            await RefreshDefaultPricing();
            await RefreshRentalPricingByPrice();
            await RefreshPurchasePricingByPrice();
        }

        /// <summary>
        /// refresh rental pricing and save to the cache
        /// used by the background task
        /// </summary>
        /// <returns></returns>
        public async Task RefreshDefaultPricing()
        {
            _logger?.LogInfoWithSource("Started");
            // Set before the kiosk-id check and the API call, so even a skipped or failed attempt
            // pushes the next age-based refresh out by RefreshIntervalMinutes instead of retrying
            // on the next check.
            _defaultPricingNextRefresh = GetNextRefresh();
            // check if we setup the kiosk id
            if (_storeService.KioskId == 0)
            {
                // With a zero KioskId no request is made, and the cache keeps whatever it held.
                _logger?.LogErrorWithSource("KioskId must be > 0");
                return;
            }

            APIResponse<KioskRentalDefaultPricingResponse> resp = await _proxyApi.GetRentalDefaultPricing(_storeService.KioskId);
            IList<FormatPricing> result = resp?.Response?.FormatPricing;
            // resp is non-null whenever result is, so testing result first keeps
            // resp.IsSuccessStatusCode from being reached on a null response. A failed call leaves
            // the existing cache untouched.
            if (result == null || !resp.IsSuccessStatusCode)
            {
                LogResponseErrors(resp);
                _logger?.LogInfoWithSource("No pricing returned or error");
                return;
            }

            // The API list is copied with ToList into the cache object. Write's result only
            // controls the success log below; a false result produces no log here.
            bool res = await _persistentDataCacheService.Write<DefaultPricingData>(new DefaultPricingData
            {
                FormatPricing = result.ToList()
            }, _cachePricingDefaultFileName);

            if (res)
            {
                _logger.LogInfoWithSource("Cache updated");
            }
        }

        /// <summary>
        /// refresh rental pricing and save to the cache
        /// used by the background task
        /// </summary>
        /// <returns></returns>
        public async Task RefreshRentalPricingByPrice()
        {
            _logger?.LogInfoWithSource("Started");
            // Moved forward before any check, as in RefreshDefaultPricing, so failures also wait a
            // full interval.
            _rentalPricingNextRefresh = GetNextRefresh();
            // check if we setup the kiosk id
            if (_storeService.KioskId == 0)
            {
                _logger?.LogErrorWithSource("KioskId must be > 0");
                return;
            }

            APIResponse<KioskRentalPricingByPriceResponse> resp = await _proxyApi.GetRentalPricingByPrice(_storeService.KioskId);
            // A null RentalPricing list or an unsuccessful status both end the refresh without
            // writing.
            IList<RentalPricingByPrice> result = resp?.Response?.RentalPricing;
            if (result == null || !resp.IsSuccessStatusCode)
            {
                LogResponseErrors(resp);
                _logger?.LogInfoWithSource("No pricing returned or error");
                return;
            }

            bool res = await _persistentDataCacheService.Write<RentalPricingByPriceData>(new RentalPricingByPriceData
            {
                RentalPricing = result.ToList()
            }, _cachePricingRentalByPriceFileName);

            if (res)
            {
                _logger.LogInfoWithSource("Cache updated");
            }
        }

        /// <summary>
        /// refresh purchase pricing and save to the cache
        /// used by the background task
        /// </summary>
        /// <returns></returns>
        public async Task RefreshPurchasePricingByPrice()
        {
            _logger?.LogInfoWithSource("Started");
            // Moved forward before any check, as in RefreshDefaultPricing, so failures also wait a
            // full interval.
            _purchasePricingNextRefresh = GetNextRefresh();
            // check if we setup the kiosk id
            if (_storeService.KioskId == 0)
            {
                _logger?.LogErrorWithSource("KioskId must be > 0");
                return;
            }

            APIResponse<KioskPurchasePricingByPriceResponse> resp = await _proxyApi.GetPurchasePricingByPrice(_storeService.KioskId);
            // A null PurchasePricing list or an unsuccessful status both end the refresh without
            // writing.
            IList<PurchasePricingByPrice> result = resp?.Response?.PurchasePricing;
            if (result == null || !resp.IsSuccessStatusCode)
            {
                LogResponseErrors(resp);
                _logger?.LogInfoWithSource("No pricing returned or error");
                return;
            }

            bool res = await _persistentDataCacheService.Write<PurchasePricingByPriceData>(new PurchasePricingByPriceData
            {
                PurchasePricing = result.ToList()
            }, _cachePricingPurchaseByPriceFileName);

            if (res)
            {
                _logger.LogInfoWithSource("Cache updated");
            }
        }

        /// <summary>
        /// this is only used in testing
        /// </summary>
        /// <returns></returns>
        public async Task<GetRentalDefaultPricingResponse> GetRentalDefaultPricing()
        {
            // Reads straight from the cache with no refresh. An empty cache yields a 500 response
            // carrying no pricing.
            DefaultPricingData data = await GetDefaultPricingData();
            DefaultPricingData result = data;
            if (result == null)
            {
                _logger.LogError("default data is null");
                return new GetRentalDefaultPricingResponse
                {
                    StatusCode = HttpStatusCode.InternalServerError
                };
            }

            // StatusCode is not set on success, so it keeps the response type's default.
            GetRentalDefaultPricingResponse resp = new GetRentalDefaultPricingResponse
            {
                FormatPricing = result.FormatPricing
            };

            return resp;
        }

        /// <summary>
        /// used by testing class
        /// </summary>
        /// <returns></returns>
        public async Task<GetRentalPricingByPriceResponse> GetRentalPricingByPrice()
        {
            // Reads the rental-by-price cache only. When it is empty the response is a 500, logged
            // with the same message as the default-pricing case.
            RentalPricingByPriceData data = await GetRentalPricingByPriceData();
            RentalPricingByPriceData result = data;
            if (result == null)
            {
                _logger.LogError("default data is null");
                return new GetRentalPricingByPriceResponse
                {
                    StatusCode = HttpStatusCode.InternalServerError
                };
            }

            GetRentalPricingByPriceResponse resp = new GetRentalPricingByPriceResponse
            {
                RentalPricing = result.RentalPricing
            };

            return resp;
        }

        /// <summary>
        /// used by testing class
        /// </summary>
        /// <returns></returns>
        public async Task<GetPurchasePricingByPriceResponse> GetPurchasePricingByPrice()
        {
            // Reads the purchase-by-price cache only. When it is empty the response is a 500.
            PurchasePricingByPriceData data = await GetPurchasePricingByPriceData();
            PurchasePricingByPriceData result = data;
            if (result == null)
            {
                _logger.LogError("default data is null");
                return new GetPurchasePricingByPriceResponse
                {
                    StatusCode = HttpStatusCode.InternalServerError
                };
            }

            GetPurchasePricingByPriceResponse resp = new GetPurchasePricingByPriceResponse
            {
                PurchasePricing = result.PurchasePricing
            };

            return resp;
        }

        /// <summary>
        /// Determine the pricing model and return the pricing for the product
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="priceLevelType"></param>
        /// <param name="rentalTaxRate"></param>
        /// <param name="purchaseTaxRate"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public async Task<GetProductPricingResponse> GetProductPricing(
            long productId,
            PriceLevelType priceLevelType,
            decimal rentalTaxRate,
            decimal purchaseTaxRate,
            string state)
        {
            try
            {
                // Null when the default or the rental-by-price cache is empty. Missing purchase
                // data does not make it null.
                ProductPricing data = await GetProductPricingData(productId, priceLevelType, rentalTaxRate, purchaseTaxRate, state);
                ProductPricing result = data;
                string responseError = string.Empty;
                if (result == null)
                {
                    responseError = "Product pricing data is null";
                }
                else if (result.RentalPriceDefault == null || !result.RentalPriceDefault.IsValid)
                {
                    // The default rental price is the one mandatory price, because RentalPrice
                    // falls back to it below.
                    responseError = "Default Rental Price does not exist or is not valid";
                }

                if (!string.IsNullOrEmpty(responseError))
                {
                    _logger.LogError(responseError);
                    return new GetProductPricingResponse
                    {
                        StatusCode = HttpStatusCode.InternalServerError,
                        Error = responseError
                    };
                }

                // A product with no specific rental price, or an invalid one, gets
                // RentalPriceDefault instead. Once the check above has passed, the response always
                // carries a valid rental price.
                if (result.RentalPrice == null || !result.RentalPrice.IsValid)
                {
                    result.RentalPrice = result.RentalPriceDefault;
                    _logger.LogError("Rental Price does not exist or is not valid, setting to default");
                }

                // An invalid purchase price is dropped instead of failing the request; a null
                // purchase price is left as it is.
                if (result.PurchasePrice != null && !result.PurchasePrice.IsValid)
                {
                    result.PurchasePrice = null;
                    _logger.LogError("Purchase price is not valid, clearing");
                }

                if (result.MultiNightRentalPrices != null)
                {
                    // All or nothing: one invalid multi-night entry empties the whole list. For
                    // example, three entries with the second invalid leave zero, so callers never
                    // see a partial set.
                    if (result.MultiNightRentalPrices.Any((ProductRentalPrice mnp) => !mnp.IsValid))
                    {
                        result.MultiNightRentalPrices.Clear();
                        _logger.LogError("MultiNight price is not valid, clearing");
                    }
                }

                GetProductPricingResponse resp = new GetProductPricingResponse
                {
                    ProductPricing = result
                };

                return resp;
            }
            catch (Exception ex)
            {
                // Any exception becomes a 500 with no Error text, unlike the validation failures
                // above, which carry a message.
                _logger.LogErrorWithSource(ex, "Unhandled exception");
                return new GetProductPricingResponse
                {
                    StatusCode = HttpStatusCode.InternalServerError
                };
            }
        }

        /// <summary>
        /// Determine the pricing model and return the pricing for the product
        /// </summary>
        /// <param name="priceLevelType"></param>
        /// <param name="rentalTaxRate"></param>
        /// <param name="purchaseTaxRate"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public async Task<GetProductPricingResponse> GetProductDefaultPricing(
            PriceLevelType priceLevelType,
            decimal rentalTaxRate,
            decimal purchaseTaxRate,
            string state)
        {
            try
            {
                // Same validation as GetProductPricing, but built with product id 0 and no
                // purchase data, which is why there is no purchase-price check below.
                ProductPricing data = await GetProductDefaultPricingData(priceLevelType, rentalTaxRate, purchaseTaxRate, state);
                ProductPricing result = data;
                string responseError = string.Empty;
                if (result == null)
                {
                    responseError = "Product pricing data is null";
                }
                else if (result.RentalPriceDefault == null || !result.RentalPriceDefault.IsValid)
                {
                    responseError = "Default Rental Price does not exist or is not valid";
                }

                if (!string.IsNullOrEmpty(responseError))
                {
                    _logger.LogError(responseError);
                    return new GetProductPricingResponse
                    {
                        StatusCode = HttpStatusCode.InternalServerError,
                        Error = responseError
                    };
                }

                if (result.RentalPrice == null || !result.RentalPrice.IsValid)
                {
                    result.RentalPrice = result.RentalPriceDefault;
                    _logger.LogError("Rental Price does not exist or is not valid, setting to default");
                }

                if (result.MultiNightRentalPrices != null)
                {
                    if (result.MultiNightRentalPrices.Any((ProductRentalPrice mnp) => !mnp.IsValid))
                    {
                        result.MultiNightRentalPrices.Clear();
                        _logger.LogError("MultiNight price is not valid, clearing");
                    }
                }

                GetProductPricingResponse resp = new GetProductPricingResponse
                {
                    ProductPricing = result
                };

                return resp;
            }
            catch (Exception ex)
            {
                _logger.LogErrorWithSource(ex, "Unhandled exception");
                return new GetProductPricingResponse
                {
                    StatusCode = HttpStatusCode.InternalServerError
                };
            }
        }

        /// <summary>
        /// delete all pricing cache
        /// </summary>
        public void DeleteAllPricing()
        {
            // Removes all three entries. If the following reads find no data, the IfNeeded methods
            // see a null age and refresh regardless of the window.
            _logger?.LogInfoWithSource("Started");
            DeleteRentalDefaultPricing();
            DeleteRentalPricingByPrice();
            DeletePurchasePricingByPrice();
        }

        public void DeleteRentalDefaultPricing()
        {
            _logger?.LogInfoWithSource("Deleting pricing cache");
            _persistentDataCacheService.Delete(_cachePricingDefaultFileName);
        }

        public void DeleteRentalPricingByPrice()
        {
            _logger?.LogInfoWithSource("Deleting pricing cache");
            _persistentDataCacheService.Delete(_cachePricingRentalByPriceFileName);
        }

        public void DeletePurchasePricingByPrice()
        {
            _logger?.LogInfoWithSource("Deleting purchase pricing by price cache");
            _persistentDataCacheService.Delete(_cachePricingPurchaseByPriceFileName);
        }

        #endregion

        #region PRIVATE METHODS

        /// <summary>
        /// Decides for one list. A null age means refresh now. An age of 26 hours or more defers to
        /// nextRefresh. Otherwise a refresh happens only inside today's window, after the random
        /// offset, and only when the cache is older than updatePeriod.
        /// </summary>
        private bool NeedsUpdate(TimeSpan? cacheAge, DateTime? nextRefresh = null)
        {
            // no cache? yes update needed
            if (!cacheAge.HasValue)
                return true;

            // if the cache is old, ignore the date (but not the seconds)
            if (cacheAge.Value.TotalHours >= 26)
            {
                // A stale cache ignores the daily window, so a kiosk that missed its windows
                // refreshes whenever its next-refresh time passes. RefreshIntervalMinutes then
                // paces the retries.
                return IsTimeForRefresh(nextRefresh);
            }

            // Example: with updateSeconds 3600 the start is 5:00. At 5:30 a cache 20 hours old
            // (72000 s > 7200) returns true. One written at 5:05 (1500 s) returns false, so a
            // success is not repeated within the window, while failures keep retrying until 6:00.
            DateTime now = DateTime.Now;
            // The window is 4:00 to 6:00 today because updatePeriod is 7200 seconds. The random
            // offset is below 6900 seconds, so the start falls no later than about 5:55.
            DateTime startOfUpdateDate = DateTime.Today.AddHours(4);

            // is now between 4am and 6am?
            if (now < startOfUpdateDate || now > startOfUpdateDate.AddSeconds(updatePeriod))
                return false;

            // ok, we are in the update window, get the random start time
            DateTime startOfUpdateTime = startOfUpdateDate.AddSeconds(updateSeconds);

            // is now greater than our update window time?
            if (now > startOfUpdateTime)
            {
                // we are in the window, now only refresh if our cache is older
                // than our window (we have at least one successful refresh)
                // but if not, continue to retry
                if (cacheAge.Value.TotalSeconds > updatePeriod)
                    return true;
            }

            // Reached outside the window, before the random start, or when the cache was written
            // within the last 7200 seconds.
            return false;
        }

        /// <summary>
        /// Staggers the first age-based refresh by a random 1 to interval-1 minutes; for example,
        /// an interval of 60 gives 1 to 59. Any interval of 2 or less always gives 1 minute. All
        /// three lists get the same time, and checking only the default field works because the
        /// three are set together.
        /// </summary>
        private void InitializeNextRefreshValues()
        {
            if (!_defaultPricingNextRefresh.HasValue)
            {
                int num = new Random()
                    .Next(1, Math.Max(2, _kioskConfiguration.Pricing.RefreshIntervalMinutes));

                DateTime dateTime = DateTime.Now
                    .AddMinutes(num);

                _defaultPricingNextRefresh = dateTime;
                _rentalPricingNextRefresh = dateTime;
                _purchasePricingNextRefresh = dateTime;
            }
        }

        /// <summary>
        /// The wait after each attempt. A zero interval makes the next refresh due immediately.
        /// </summary>
        private DateTime GetNextRefresh() => DateTime.Now
            .AddMinutes(_kioskConfiguration.Pricing.RefreshIntervalMinutes);

        /// <summary>
        /// A missing time counts as due, so a list with no schedule refreshes as soon as its cache
        /// is 26 hours old.
        /// </summary>
        private bool IsTimeForRefresh(DateTime? nextRefresh)
        {
            if (nextRefresh.HasValue)
                return nextRefresh <= DateTime.Now;
            
            return true;
        }

        /// <summary>
        /// Returns the cached data or null and never calls the API, so lookups depend on the
        /// refresh methods having written the cache.
        /// </summary>
        private async Task<DefaultPricingData> GetDefaultPricingData()
        {
            PersistentDataWrapper<DefaultPricingData> resp = await _persistentDataCacheService.Read<DefaultPricingData>(_cachePricingDefaultFileName, true, true);
            PersistentDataWrapper<DefaultPricingData> result = resp;
            if (result == null || result.Data == null)
            {
                _logger?.LogInfoWithSource("Cache is not set");
                return null;
            }

            return result.Data;
        }

        private async Task<RentalPricingByPriceData> GetRentalPricingByPriceData()
        {
            PersistentDataWrapper<RentalPricingByPriceData> resp = await _persistentDataCacheService.Read<RentalPricingByPriceData>(_cachePricingRentalByPriceFileName, true, true);
            PersistentDataWrapper<RentalPricingByPriceData> result = resp;
            if (result == null || result.Data == null)
            {
                _logger?.LogInfoWithSource("Cache is not set");
                return null;
            }

            return result.Data;
        }

        private async Task<PurchasePricingByPriceData> GetPurchasePricingByPriceData()
        {
            PersistentDataWrapper<PurchasePricingByPriceData> resp = await _persistentDataCacheService.Read<PurchasePricingByPriceData>(_cachePricingPurchaseByPriceFileName, true, true);
            PersistentDataWrapper<PurchasePricingByPriceData> result = resp;
            if (result == null || result.Data == null)
            {
                _logger?.LogInfoWithSource("Cache is not set");
                return null;
            }

            return result.Data;
        }

        private async Task<ProductPricing> GetProductPricingData(
            long productId,
            PriceLevelType priceLevelType,
            decimal rentalTaxRate,
            decimal purchaseTaxRate,
            string state)
        {
            // The default list is required; without it the whole result is null, which
            // GetProductPricing reports as "Product pricing data is null".
            DefaultPricingData rentalDefault = await GetDefaultPricingData();
            DefaultPricingData rentalDefaultData = rentalDefault;
            if (rentalDefaultData == null)
            {
                return null;
            }

            // The rental-by-price list is required as well. Either missing list gives the same
            // null result.
            RentalPricingByPriceData rental = await GetRentalPricingByPriceData();
            RentalPricingByPriceData rentalByPriceData = rental;
            if (rentalByPriceData == null)
            {
                return null;
            }

            // No null check: purchase data is passed to Load even when its cache is empty.
            PurchasePricingByPriceData purchase = await GetPurchasePricingByPriceData();
            PurchasePricingByPriceData purchaseByPriceData = purchase;
            ProductPricing productPricing = new ProductPricing(productId, priceLevelType, rentalTaxRate, purchaseTaxRate, state);
            productPricing.Load(rentalDefaultData, rentalByPriceData, purchaseByPriceData);
            return productPricing;
        }

        private async Task<ProductPricing> GetProductDefaultPricingData(
            PriceLevelType priceLevelType,
            decimal rentalTaxRate,
            decimal purchaseTaxRate,
            string state)
        {
            DefaultPricingData rentalDefault = await GetDefaultPricingData();
            DefaultPricingData rentalDefaultData = rentalDefault;
            if (rentalDefaultData == null)
            {
                return null;
            }

            RentalPricingByPriceData rental = await GetRentalPricingByPriceData();
            RentalPricingByPriceData rentalByPriceData = rental;
            if (rentalByPriceData == null)
            {
                return null;
            }

            // Product id 0 and a null purchase list, so only the default and rental-by-price lists
            // feed the result.
            ProductPricing productPricing = new ProductPricing(0L, priceLevelType, rentalTaxRate, purchaseTaxRate, state);
            productPricing.Load(rentalDefaultData, rentalByPriceData, null);
            return productPricing;
        }

        /// <summary>
        /// Logs each error code and message. A null response or an empty error list logs nothing
        /// here, leaving only the caller's info line.
        /// </summary>
        private void LogResponseErrors<T>(APIResponse<T> response)
        {
            if (response?.Errors != null && response.Errors.Count > 0)
            {
                foreach (Error item in response.Errors)
                {
                    _logger.LogErrorWithSource("Error code " + item.Code + " message " + item.Message);
                }
            }
        }

        #endregion

        #region private variables

        private IProxyApi _proxyApi;
        private ILogger<PricingService> _logger;
        private IPersistentDataCacheService _persistentDataCacheService;
        private readonly IStoreService _storeService;
        private readonly IKioskConfiguration _kioskConfiguration;
        /// <summary>
        /// Static, so shared by all PricingService instances. Each field holds when its list may
        /// next refresh by age, and is null until InitializeNextRefreshValues runs.
        /// </summary>
        private static DateTime? _defaultPricingNextRefresh;
        private static DateTime? _rentalPricingNextRefresh;
        private static DateTime? _purchasePricingNextRefresh;

        #endregion
    }
}
