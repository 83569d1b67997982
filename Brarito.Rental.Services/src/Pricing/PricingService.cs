/*
 * Picks rental and purchase prices for kiosk titles from three sources in a fixed order. When the
 * KCS pricing service reports itself enabled, prices come from its local cache, keyed by the
 * title's price level and the store's tax rates. Otherwise the kiosk pricing engine is used if its
 * data is present and configuration turns it on, and most lookups then fall back to bundle-based
 * pricing. A timer started by Start loads staged pricing data at intervals, only while KCS pricing
 * is off, and a flag stops runs from overlapping. For MD stores GetAdjustedPrice folds tax into
 * prices, and the tax-rate getters return zero for MD and SC.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Pricing;
using Brarito.Rental.Model.Profile;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.Model.Session;

namespace Brarito.Rental.Services.Pricing
{
    public class PricingService : IPricingService
    {
        private IKioskClientServicePricing _kcsPricing;        
        private Store _store;
        private IBundleBasedPricingService _bundleBasedPricingService;
        private IKioskPricingService _kioskPricingService;
        private Model.IConfiguration _configuration;
        private readonly IPricingData _pricingData;
        private Timer _changeTimer;
        private readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
        /// <summary>
        /// Refresh guard: 0 when idle and 1 while OnTimer is loading staged data. OnTimer sets it
        /// atomically, so a timer tick that overlaps a running one skips instead of running at the
        /// same time.
        /// </summary>
        private int _inRefresh;

        public PricingService(IKernelService kernelService, Model.IStoreManager storeManager)
        {
            _bundleBasedPricingService = new BundleBasedPricingService();
            _pricingData = new PricingData(kernelService, storeManager);
            _kioskPricingService = new KioskPricingService(_pricingData, storeManager.KioskId, Configuration.Configuration.Instance);
            _configuration = Configuration.Configuration.Instance;
            // Resolved once here, but each pricing method checks IsKCSPricingEnabled on every
            // call, so the chosen source can change between calls.
            _kcsPricing = ServiceLocator.Instance.GetService<IKioskClientServicePricing>();
            if (_changeTimer == null)
            {
                // This constructor gives the timer no due time, so it does not fire until Start
                // calls Change.
                _changeTimer = new Timer(o => OnTimer());
            }
        }

        public void Start()
        {
            try
            {
                LogHelper.Instance.Log("PricingService.Start");
                // Random jitter of 5 to 54 seconds, because the upper bound of Next is exclusive.
                // The same jitter is added to the first delay and to the period: with 20, the
                // first load runs after 1:20 and then every 2:20.
                var random = new Random().Next(5, 55);
                int reloadMinutes = 2;
                _changeTimer.Change(new TimeSpan(0, 1, random), new TimeSpan(0, reloadMinutes, random));
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("PricingService.Start - an exception occurred.", ex);
            }
        }

        public void Stop()
        {
            try
            {
                LogHelper.Instance.Log("PricingService.Stop");
                // -1 is Timeout.Infinite for both the due time and the period. This halts further
                // ticks without disposing the timer, so Start can resume it.
                _changeTimer.Change(-1, -1);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("PricingService.Stop - an exception occurred.", ex);
            }
        }

        private void OnTimer()
        {
            // CompareExchange sets the flag to 1 only if it was 0 and returns the previous value.
            // A result of 1 means another tick is still running LoadStaged, so this tick exits.
            if (Interlocked.CompareExchange(ref _inRefresh, 1, 0) == 1)
            {
                LogHelper.Instance.Log("PricingService.Refresh - exiting already in OnTimer");
                return;
            }

            // Don't waste resources checking for KioskGroup updates if we're going to use KCS pricing
            if (_kcsPricing.IsKCSPricingEnabled)
            {
                // The flag is also cleared on this early return; otherwise every later tick would
                // see 1 and never load again.
                _inRefresh = 0;
                return;
            }

            try
            {
                _pricingData.LoadStaged();
            }
            finally
            {
                // Placed in finally so that an exception from LoadStaged still clears the flag.
                _inRefresh = 0;
            }
        }

        public bool IsPricingEngineEnabled 
        { 
            // All three checks must pass: a kiosk pricing service exists, its engine data is
            // available, and configuration enables the engine. If any check fails, every lookup
            // below skips the engine path.
            get
            {
                if (_kioskPricingService == null)
                    return false;
                if (!_kioskPricingService.IsPricingEngineDataAvailable)
                    return false;
                if (!_configuration.EnablePricingEngine)
                    return false;
                
                return true;
            }
        }

        public event PricingSetChange OnPricingSetChange;

        public void ClearOnPricingSetChange()
        {
            OnPricingSetChange = null;
        }

        public void Reload()
        {
            LogHelper.Instance.Log("PricingService.Reload");
            try
            {
                // A null bundle service counts as no change. Subscribers are notified only when
                // the bundle reload returns true, and any exception is logged instead of reaching
                // the caller.
                if ((_bundleBasedPricingService?.Reload() ?? false) && OnPricingSetChange != null)
                {
                    OnPricingSetChange();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("PricingService.Reload - Unhandled exception occurred", ex);
            }
        }

        public void UpdatePricingInstance()
        {
            LogHelper.Instance.Log("PricingService.UpdatePricingInstance");
            try
            {
                // Refreshes only the active source: the KCS cache when it is enabled, otherwise
                // the kiosk pricing instance.
                if (_kcsPricing.IsKCSPricingEnabled)
                {
                    _kcsPricing.CachePricing();
                }
                else
                {
                    _kioskPricingService?.UpdatePricingInstance(false);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("PricingService.UpdatePricingInstance - Unhandled exception occurred", ex);
            }
        }

        private ITitleProduct GetTitleProduct(long productId)
        {
            // Zero is rejected before the data service lookup. A missing product, or one that is
            // not an ITitleProduct, also gives null, with each case logged separately, so callers
            // only need a null check.
            if (productId == 0)
            {
                LogHelper.Instance.LogError(nameof(PricingService), "GetTitleProduct - productID cannot be zero");
                return null;
            }

            ServiceLocator.Instance.GetService<IDataService>().GetProduct(productId, true, out var product);
            if (product == null)
            {
                LogHelper.Instance.LogError(nameof(PricingService), $"GetTitleProduct - ProductId: {productId} not found in dataservice.getproduct");
                return null;
            }

            if (!(product is ITitleProduct titleProduct))
            {
                LogHelper.Instance.LogError(nameof(PricingService), $"GetTitleProduct - ProductId: {productId} is not a TitleProduct");
                return null;
            }

            return titleProduct;
        }

        private ProductPricing GetKCSPricing(long productId)
        {
            // Get pricing from KCS
            if (!_kcsPricing.IsKCSPricingEnabled)
                return null;

            var titleProduct = GetTitleProduct(productId);
            if (titleProduct == null)
                return null;

            return GetKCSPricing(titleProduct);
        }

        private ProductPricing GetKCSPricing(ITitleProduct titleProduct)
        {
            if (titleProduct == null)
            {
                LogHelper.Instance.LogError(nameof(PricingService), "GetKCSPricing - TitleProduct cannot be null");
                return null;
            }

            // Get pricing from KCS
            if (!_kcsPricing.IsKCSPricingEnabled)
                return null;

            // The lookup uses the title's price level, the store's rental and purchase tax rates
            // and its state, so Store must be loadable here.
            var pricing = _kcsPricing.GetLocalProductPricing( titleProduct.ProductId,  titleProduct.TitleType.ToPriceLevelType(), Store.RentalTaxRate, Store.PurchaseTaxRate, Store.State);
            // A result without a default rental price is logged but still returned. Callers test
            // the specific price they need, such as RentalPrice or PurchasePrice.
            if (pricing == null || pricing.RentalPriceDefault == null)
            {
                LogHelper.Instance.LogError(nameof(PricingService), $"GetKCSPricing - TitleProduct.ProductId({titleProduct.ProductId}) pricing not found");
            }

            return pricing;
        }

        private ProductPricing GetKCSDefaultPricing(TitleType titleType)
        {
            var levelType = titleType.ToPriceLevelType();
            // A price level of 0 means the title type maps to no level. It is rejected before the
            // check on whether KCS pricing is enabled.
            if (levelType == 0)
            {
                LogHelper.Instance.LogError(nameof(PricingService), "GetKCSDefaultPricing - TitleType is none");
                return null;
            }

            // Get pricing from KCS
            if (!_kcsPricing.IsKCSPricingEnabled)
                return null;

            var pricing = _kcsPricing.GetLocalProductDefaultPricing( levelType, Store.RentalTaxRate, Store.PurchaseTaxRate, Store.State);
            if (pricing == null)
            {
                LogHelper.Instance.LogError(nameof(PricingService), $"GetKCSDefaultPricing - TitleType({titleType}) pricing not found");
            }

            return pricing;
        }

        public IPricingRecord GetPurchasePricing(ITitleProduct titleProduct)
        {
            // Use cache if enabled.
            if (_kcsPricing.IsKCSPricingEnabled)
            {
                // This path has no bundle fallback: a missing KCS entry or purchase price gives
                // null, as does the non-KCS path when the engine is disabled.
                var pricing = GetKCSPricing(titleProduct);
                return pricing?.PurchasePrice?.ToPricingRecord( titleProduct.TitleFamily, titleProduct.TitleType);
            }

            return IsPricingEngineEnabled ? _kioskPricingService.GetPurchasePricing(titleProduct) : null;
        }

        public IPricingRecord GetOneDayProductPricingRecord(long productId)
        {
            IPricingRecord record = null;

            // Get pricing from KCS
            if (_kcsPricing.IsKCSPricingEnabled)
            {
                var titleProduct = GetTitleProduct(productId);
                if (titleProduct == null)
                    return null;

                var pricing = GetKCSPricing(titleProduct);
                // An unknown product returns null at once. If KCS has no rental price, record
                // stays null and the bundle-based record is returned below.
                if (pricing?.RentalPrice != null)
                    return pricing.RentalPrice.ToPricingRecord( titleProduct.TitleFamily, titleProduct.TitleType);
            }
            else if (IsPricingEngineEnabled)
            {
                record = _kioskPricingService.GetOneDayProductPricingRecord(productId);
            }

            return record ?? _bundleBasedPricingService.GetProductPricingRecord(productId);
        }

        public IList<IPricingRecord> GetProductPricingRecords(long productId)
        {
            IList<IPricingRecord> recordList = null;

            // Get pricing from KCS
            if (_kcsPricing.IsKCSPricingEnabled)
            {
                var titleProduct = GetTitleProduct(productId);
                if (titleProduct == null)
                    return null;

                var pricing = GetKCSPricing(titleProduct);
                // KCS gives at most two records: the one-night rental price, then the first
                // multi-night price if there is one. Without a rental price, the code falls
                // through to the bundle fallback below.
                if (pricing?.RentalPrice != null)
                {
                    recordList = new List<IPricingRecord>();
                    var rentalPricingRecord = pricing.RentalPrice.ToPricingRecord( titleProduct.TitleFamily, titleProduct.TitleType);
                    recordList.Add(rentalPricingRecord);
                    // Get the 1 rental pricing record
                    var multiNightPrice = pricing.MultiNightRentalPrices.FirstOrDefault();
                    if (multiNightPrice != null)
                    {                        
                        recordList.Add(multiNightPrice.ToPricingRecord( titleProduct.TitleFamily, titleProduct.TitleType));
                    }
                    return recordList;
                }
            }
            else if (IsPricingEngineEnabled)
            {
                // When the engine returns null, or neither source applies, the bundle record
                // becomes the only entry in the list.
                recordList = _kioskPricingService.GetProductPricingRecords(productId);
            }

            if (recordList == null)
            {
                recordList = new List<IPricingRecord> {_bundleBasedPricingService.GetProductPricingRecord(productId)};
            }

            return recordList;
        }

        public IPricingRecord GetProductTypePricingRecord(TitleFamily titleFamily, TitleType titleType, bool useAdjustedPrices)
        {
            IPricingRecord record = null;

            // Get pricing from KCS
            if (_kcsPricing.IsKCSPricingEnabled)
            {
                // Type-level lookups use KCS default pricing, which depends only on the title
                // type; useAdjustedPrices reaches only the bundle fallback.
                var pricing = GetKCSDefaultPricing(titleType);
                if (pricing?.RentalPriceDefault != null)
                    return pricing.RentalPriceDefault.ToPricingRecord( titleFamily, titleType);
            }
            else if (IsPricingEngineEnabled)
            {
                record = _kioskPricingService.GetProductTypePricingRecord(titleFamily, titleType);
            }

            return record ?? _bundleBasedPricingService.GetProductTypePricingRecord(titleFamily, titleType, useAdjustedPrices);
        }

        public IPricingRecord GetActiveProductTypePricingRecord(TitleFamily titleFamily, TitleType titleType)
        {
            // Unlike GetProductTypePricingRecord, this has no bundle fallback. It returns null
            // when KCS lacks a default rental price, or when neither KCS nor the engine is
            // enabled.
            if (_kcsPricing.IsKCSPricingEnabled)
            {
                var pricing = GetKCSDefaultPricing(titleType);
                if (pricing?.RentalPriceDefault != null)
                    return pricing.RentalPriceDefault.ToPricingRecord( titleFamily, titleType);
            }
            else if (IsPricingEngineEnabled)
            {
                return _kioskPricingService.GetActiveProductTypePricingRecord(titleFamily, titleType);
            }

            return null;
        }

        public decimal? GetPriceSetting(TitleFamily titleFamily, TitleType titleType, string settingName, RentalShoppingCartItemAction action)
        {
            decimal? price = null;
            // Passes false for useAdjustedPrices; the only adjustment made here is
            // GetAdjustedPrice below.
            var record = GetProductTypePricingRecord(titleFamily, titleType, false);
            if (record != null)
            {
                // Any name outside the four mapped ones, including non_return and non_return_days,
                // leaves price null, so the method returns null.
                switch (settingName)
                {
                    case "initial_night":
                        price = record.InitialNight;
                        break;
                    case "extra_night":
                        price = record.ExtraNight;
                        break;
                    case "expiration_price":
                        price = record.ExpirationPrice;
                        break;
                    case "promo_value":
                        price = record.PromoValue;
                        break;
                    case "non_return":
                        break;
                    case "non_return_days":
                        break;
                }

                // adjust the value for state price
                if (price.HasValue)
                {
                    price = GetAdjustedPrice(price.Value, action, titleType);
                }
            }

            return price;
        }

        public decimal GetAdjustedPrice(decimal price, RentalShoppingCartItemAction action, TitleType titleType)
        {
            decimal adjustedPrice = price;
            // Only MD stores are adjusted. Rent uses the rental rate, and Buy uses the digital
            // rate for Digital titles and the purchase rate otherwise. Any other action, or a zero
            // rate, keeps the price as it is.
            if (Store?.State == "MD")
            {
                decimal taxRate = 0;
                if (action == RentalShoppingCartItemAction.Rent)
                {
                    taxRate = Store.RentalTaxRate;
                }
                else if (action == RentalShoppingCartItemAction.Buy)
                {
                    taxRate = titleType == TitleType.Digital ? Store.DigitalPurchaseTaxRate : Store.PurchaseTaxRate;
                }

                if (taxRate != 0)
                {
                    // The rate is a percentage: 2.00 at a rate of 6 gives 2.00 × 1.06 = 2.12.
                    // Math.Round to two places rounds exact midpoints to even by default.
                    adjustedPrice = Math.Round(price * ((taxRate / 100) + 1), 2);
                }
            }

            return adjustedPrice;
        }

        public decimal GetRentalTaxRate()
        {
            decimal rate = 0;
            // Returns zero for a missing store and for MD and SC. For MD, GetAdjustedPrice folds
            // the rate into prices instead.
            if (Store != null && Store.State != "MD" && Store.State != "SC")
            {
                rate = Store.RentalTaxRate;
            }
            return rate;
        }

        public decimal GetPurchaseTaxRate()
        {
            decimal rate = 0;
            // Applies the same MD and SC exclusion as GetRentalTaxRate, here to the purchase rate.
            if (Store != null && Store.State != "MD" && Store.State != "SC")
            {
                rate = Store.PurchaseTaxRate;
            }
            return rate;
        }

        public decimal GetDigitalPurchaseTaxRate()
        {
            decimal rate = 0;
            if (Store != null && Store.State != "MD" && Store.State != "SC")
            {
                rate = Store.DigitalPurchaseTaxRate;
            }
            return rate;
        }

        public decimal GetEmptyCasePrice()
        {
            // Takes the Bundle initial_night setting, priced as a purchase, so in MD it includes
            // the purchase tax. Returns 0 when there is no record or value.
            return GetPriceSetting(TitleFamily.Bundle, TitleType.Bundle, "initial_night", RentalShoppingCartItemAction.Buy) ?? 0;
        }

        private Store Store
        {
            get
            {
                // Cached after the first non-null result. While the data service is absent or
                // returns no store, each access tries the lookup again.
                if (_store == null)
                {
                    var dataService = ServiceLocator.Instance.GetService<IDataService>();
                    _store = dataService?.GetStore();
                }

                return _store;
            }
        }
    }
}
