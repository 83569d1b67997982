/*
 * Loads kiosk pricing tables from the Kiosk Client Service and builds per-product and
 * per-price-level ProductPricing objects from them on request. Construction resolves its services
 * and then calls CachePricing, which makes three synchronous GET requests and stores the
 * rental-default, rental-by-price and purchase-by-price lists in fields. GetLocalProductPricing
 * and GetLocalProductDefaultPricing read those lists, hand them to ProductPricing.Load and keep
 * each result in one of two concurrent dictionaries. Calling CachePricing again replaces the lists
 * and empties both dictionaries, so later lookups are rebuilt from the new data. The remaining
 * classes are the JSON request and response shapes and the row types that convert into
 * ProductRentalPrice and ProductPurchasePrice.
 */
using System;
using ProductPricing.Model;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Brarito.Core;
using Brarito.Rental.Model;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.Profile;
using Brarito.Rental.Services.App;
using Brarito.Rental.Services.KioskClientService;

namespace Brarito.Rental.Services.Pricing
{
    /// <summary>
    /// Shares the pricing lists and both caches across all callers of one instance; the
    /// dictionaries tolerate concurrent lookups, but the list fields are swapped without locking
    /// when CachePricing runs.
    /// </summary>
    public class KioskClientServicePricing : BaseKioskClientService, IKioskClientServicePricing
    {
        /// <summary>
        /// Route segment joined to KioskClientServiceBaseUrl by every request below, giving paths
        /// such as api/pricing/rental.
        /// </summary>
        private const string _controllerPrefix = "api/pricing";
        private IHttpService _httpService;
        private IConfiguration _configuration;
        private IStoreManager _storeManager;
        private Store _store;
        private IDataService _dataService;
        /// <summary>
        /// Null after construction or a refresh if the rentaldefault fetch failed, which makes both
        /// lookup methods return null.
        /// </summary>
        private List<FormatPricing> _rentalDefaultPricing { get; set; }
        private List<RentalPricingByPrice> _rentalPricingByPrice { get; set; }
        private List<PurchasePricingByPrice> _purchasePricingByPrice { get; set; }
        /// <summary>
        /// Keyed only by product id, so the price level, tax rates and state passed on the first
        /// call for a product are the ones baked into the cached object until CachePricing clears
        /// it.
        /// </summary>
        private ConcurrentDictionary<long, ProductPricing> _cache = new ConcurrentDictionary<long, ProductPricing>();
        /// <summary>
        /// Holds one default-pricing object per price level, built with product id 0; cleared
        /// together with _cache.
        /// </summary>
        private ConcurrentDictionary<PriceLevelType, ProductPricing> _priceLevelCache = new ConcurrentDictionary<PriceLevelType, ProductPricing>();
                
        /// <summary>
        /// Services are pulled from ServiceLocator rather than injected, so they must be registered
        /// before this type is constructed.
        /// </summary>
        public KioskClientServicePricing()
        {
            _httpService = ServiceLocator.Instance.GetService<IHttpService>();
            _configuration = ServiceLocator.Instance.GetService<IConfiguration>();
            _storeManager = ServiceLocator.Instance.GetService<IStoreManager>();
            _dataService = ServiceLocator.Instance.GetService<IDataService>();
            // Stays null when no IDataService is registered, because of the null-conditional call.
            _store = _dataService?.GetStore();
            // Performs three blocking web requests inside the constructor, so creating this
            // service waits on the Kiosk Client Service.
            CachePricing();
        }

        /// <summary>
        /// Read from configuration on every access, so a change to UseKCSPricing applies to the
        /// next lookup without rebuilding the caches.
        /// </summary>
        public bool IsKCSPricingEnabled => _configuration.UseKCSPricing;

        /// <summary>
        /// Caches Pricing Data from Kiosk Client Service locally
        /// </summary>
        public void CachePricing()
        {
            // Each fetch returns null on failure instead of throwing, so a failed call leaves that
            // field null rather than keeping the previous list.
            _rentalDefaultPricing = GetRentalDefaultPricingData();
            _rentalPricingByPrice = GetRentalPricingData();
            _purchasePricingByPrice = GetPurchasePricingData();
            // Clearing after the reload stops lookups from returning objects that were built from
            // the replaced lists.
            _cache.Clear();
            _priceLevelCache.Clear();
        }

        private async Task<APIResponse<GetRentalDefaultPricingResponse>> GetRentalDefaultPricing()
        {
            const string methodName = "KCS.Pricing.GetRentalDefaultPricing";
            LogHelper.Instance.Log($"{methodName}");

            // Builds a GET with no body or headers against the rentaldefault route; the response
            // is deserialized into GetRentalDefaultPricingResponse.
            var request = _httpService.GenerateRequest(
                baseUrl: KioskClientServiceBaseUrl,
                controller: $"{_controllerPrefix}/rentaldefault",
                body: null,
                method: System.Net.Http.HttpMethod.Get,
                headers: null,
                bodyIsFormUrlEncoded: false);
            // Returns the APIResponse wrapper as is; status and error checks are left to the
            // caller.
            var response = await _httpService.SendRequestAsync<GetRentalDefaultPricingResponse>(request);
            return response;
        }

        private async Task<APIResponse<GetRentalPricingByPriceResponse>> GetRentalPricing()
        {
            const string methodName = "KCS.Pricing.GetRentalPricingByPriceResponse";
            LogHelper.Instance.Log($"{methodName}");

            var request = _httpService.GenerateRequest(
                baseUrl: KioskClientServiceBaseUrl,
                controller: $"{_controllerPrefix}/rental",
                body: null,
                method: System.Net.Http.HttpMethod.Get,
                headers: null,
                bodyIsFormUrlEncoded: false);
            var response = await _httpService.SendRequestAsync<GetRentalPricingByPriceResponse>(request);
            return response;
        }

        private async Task<APIResponse<GetPurchasePricingByPriceResponse>> GetPurchasePricing()
        {
            const string methodName = "KCS.Pricing.GetPurchasePricingByPriceResponse";
            LogHelper.Instance.Log($"{methodName}");

            var request = _httpService.GenerateRequest(
                baseUrl: KioskClientServiceBaseUrl,
                controller: $"{_controllerPrefix}/purchase",
                body: null,
                method: System.Net.Http.HttpMethod.Get,
                headers: null,
                bodyIsFormUrlEncoded: false);
            var response = await _httpService.SendRequestAsync<GetPurchasePricingByPriceResponse>(request);
            return response;
        }

        private async Task<APIResponse<GetProductPricingResponse>> GetProductPricing(ProductPricingRequest request)
        {
            const string methodName = "KCS.Pricing.GetPurchasePricingByPriceResponse";
            LogHelper.Instance.Log($"{methodName}");

            // Unlike the other requests, this one POSTs the ProductPricingRequest as the body, so
            // product id, price level, tax rates and state reach the service.
            var apirequest = _httpService.GenerateRequest(
                baseUrl: KioskClientServiceBaseUrl,
                controller: $"{_controllerPrefix}/product",
                body: request,
                method: System.Net.Http.HttpMethod.Post,
                headers: null,
                bodyIsFormUrlEncoded: false);
            var response = await _httpService.SendRequestAsync<GetProductPricingResponse>(apirequest);
            return response;
        }

        /// <summary>
        /// Returns pricing information
        /// </summary>
        public ProductPricing GetLocalProductPricing(long productId, PriceLevelType priceLevelType, decimal rentalTaxRate, decimal purchaseTaxRate, string state)
        {
            try
            {
                // When KCS pricing is switched off, the method returns null before it touches the
                // cache, so callers must fall back to another pricing source.
                if (!IsKCSPricingEnabled) return null;
                
                //return cached product pricing object
                if (_cache.TryGetValue(productId, out var productPricing) && productPricing != null)
                {
                    // A null stored value is skipped, so the object is rebuilt rather than handed
                    // back as null.
                    return productPricing;
                }

                //validate that default pricing exists first
                if (_rentalDefaultPricing == null)
                {
                    // Default pricing is the one list the method treats as required; without it no
                    // ProductPricing is built.
                    LogHelper.Instance.LogError("KioskClientServicePricing", "GetLocalProductPricing _rentalDefaultPricing is null");
                    return null;
                }

                // A missing rental-by-price list is only logged, and building goes on with a null
                // list passed to Load.
                if (_rentalPricingByPrice == null)
                {
                    LogHelper.Instance.LogError("KioskClientServicePricing", "GetLocalProductPricing _rentalPricingByPrice is null");
                }

                // The tax rates and state are fixed into this object; later calls for the same
                // productId get this instance whatever they pass.
                var localProductPricing = new ProductPricing(productId, priceLevelType, rentalTaxRate, purchaseTaxRate, state);
                // Passes all three cached lists. ProductPricing.Load chooses the rows that apply
                // to this product.
                localProductPricing.Load(_rentalDefaultPricing, _rentalPricingByPrice, _purchasePricingByPrice);
                // If two threads miss at once, both build an object and the last indexer write
                // wins; either result is returned to its own caller.
                _cache[productId] = localProductPricing;
                return localProductPricing;
            }
            catch (Exception ex)
            {
                // Any exception from Load or the constructor becomes a null result plus a log
                // entry, so callers see the same null as for disabled pricing.
                LogHelper.Instance.Log($"KioskClientServicePricing.GetLocalProductPricing - Unhandled exception occurred", ex);
                return null;
            }
            
        }

        /// <summary>
        /// Returns default pricing information
        /// </summary>
        public ProductPricing GetLocalProductDefaultPricing(PriceLevelType priceLevelType, decimal rentalTaxRate, decimal purchaseTaxRate, string state)
        {
            try
            {
                // Same gate as GetLocalProductPricing: disabled KCS pricing yields null.
                if (!IsKCSPricingEnabled) return null;
                
                //return cached product pricing object
                if (_priceLevelCache.TryGetValue(priceLevelType, out var productPricing) && productPricing != null)
                {
                    // Example: a first call with level A and a 0.07 rental tax rate stores that
                    // object; a later call with level A and a different rate returns the 0.07
                    // object.
                    return productPricing;
                }

                //validate that default pricing exists first
                if (_rentalDefaultPricing == null)
                {
                    LogHelper.Instance.LogError("KioskClientServicePricing", "GetLocalProductPricing _rentalDefaultPricing is null");
                    return null;
                }

                // Product id 0 marks a generic product, so only default and price-based rental
                // data apply.
                var localProductPricing = new ProductPricing(0, priceLevelType, rentalTaxRate, purchaseTaxRate, state);
                // The purchase list is passed as null here, so the default object carries no
                // purchase pricing from the purchase-by-price data.
                localProductPricing.Load(_rentalDefaultPricing, _rentalPricingByPrice, null);
                // Unlike _cache, this cache is keyed by price level, so each level gets its own
                // default object.
                _priceLevelCache[priceLevelType] = localProductPricing;
                return localProductPricing;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log($"KioskClientServicePricing.GetLocalProductDefaultPricing - Unhandled exception occurred", ex);
                return null;
            }
        }
        
        private List<FormatPricing> GetRentalDefaultPricingData()
        {
            const string methodName = "KCS.Pricing.GetRentalDefaultPricingData";
            LogHelper.Instance.Log($"{methodName}");
            
            // Builds the URL by plain concatenation with an added slash, so
            // KioskClientServiceBaseUrl is expected to have no trailing slash. Otherwise the path
            // gets a double slash.
            var kcsUrl = KioskClientServiceBaseUrl + $"/{_controllerPrefix}/rentaldefault";
            // A synchronous call with no body; 20000 is the value passed for the final
            // ExecuteWebRequest parameter, and the same value is used by the other two fetches.
            var webResult = ExecuteWebRequest<GetRentalDefaultPricingResponse>(new Uri(kcsUrl), null, "GET", 20000);
            // A null result, a null body or any status other than 200 is treated alike and gives
            // null, so an empty but successful response is the only way to get an empty list.
            if (webResult == null || webResult.Response == null || webResult.StatusCode != System.Net.HttpStatusCode.OK)
            {
                LogHelper.Instance.Log(methodName + " returned an error or null");
                return null;
            }

            var response = webResult?.Response;
            // ToList copies the IList into a new List, so the cached field is not the deserialized
            // collection itself; a missing FormatPricing array yields null.
            return response?.FormatPricing?.ToList();
        }

        private List<RentalPricingByPrice> GetRentalPricingData()
        {
            const string methodName = "KCS.Pricing.GetRentalPricingByPriceResponse";
            LogHelper.Instance.Log($"{methodName}");
            
            var kcsUrl = KioskClientServiceBaseUrl + $"/{_controllerPrefix}/rental";
            // Same pattern as the rentaldefault fetch, against the rental route.
            var webResult = ExecuteWebRequest<GetRentalPricingByPriceResponse>(new Uri(kcsUrl), null, "GET", 20000);
            if (webResult == null || webResult.Response == null || webResult.StatusCode != System.Net.HttpStatusCode.OK)
            {
                LogHelper.Instance.Log(methodName + " returned an error or null");
                return null;
            }

            var response = webResult?.Response;
            // Null when the response has no RentalPricing array, which GetLocalProductPricing logs
            // but tolerates.
            return response?.RentalPricing?.ToList();
        }
        
        private List<PurchasePricingByPrice> GetPurchasePricingData()
        {
            const string methodName = "KCS.Pricing.GetPurchasePricingByPriceResponse";
            LogHelper.Instance.Log($"{methodName}");
            
            var kcsUrl = KioskClientServiceBaseUrl + $"/{_controllerPrefix}/purchase";
            // Same pattern again, against the purchase route.
            var webResult = ExecuteWebRequest<GetPurchasePricingByPriceResponse>(new Uri(kcsUrl), null, "GET", 20000);
            if (webResult == null || webResult.Response == null || webResult.StatusCode != System.Net.HttpStatusCode.OK)
            {
                LogHelper.Instance.Log(methodName + " returned an error or null");
                return null;
            }

            var response = webResult?.Response;
            // Null here is passed straight on to ProductPricing.Load by GetLocalProductPricing
            // without a check.
            return response?.PurchasePricing?.ToList();
        }

    }
    
    /// <summary>
    /// API Response for GetRentalDefaultPricing
    /// </summary>
    public class GetRentalDefaultPricingResponse : ApiBaseResponse, IMessageScrub
    {
        /// <summary>
        /// One entry per price level, each carrying its list of default rental prices.
        /// </summary>
        public IList<FormatPricing> FormatPricing { get; set; }

        public object Scrub()
        {
            // Scrub hands back the ToJson result of the whole object; no field is removed first.
            return this.ToJson();
        }
    }

    /// <summary>
    /// API Response for GetRentalPricingByPrice
    /// </summary>
    public class GetRentalPricingByPriceResponse : ApiBaseResponse, IMessageScrub
    {
        /// <summary>
        /// Rows of rental pricing keyed by price rather than by product, each tagged with the price
        /// levels it applies to.
        /// </summary>
        public IList<RentalPricingByPrice> RentalPricing { get; set; }
        public object Scrub()
        {
            return this.ToJson();
        }
    }

    /// <summary>
    /// API Response for GetPurchasePricingByPrice
    /// </summary>
    public class GetPurchasePricingByPriceResponse : ApiBaseResponse, IMessageScrub
    {
        /// <summary>
        /// Rows of purchase pricing, each listing the title ids it covers.
        /// </summary>
        public IList<PurchasePricingByPrice> PurchasePricing { get; set; }
        public object Scrub()
        {
            return this.ToJson();
        }
    }

    /// <summary>
    /// API Request for GetProductPricing
    /// </summary>
    public class ProductPricingRequest : IMessageScrub
    {
        /// <summary>
        /// Product 0 is the value GetLocalProductDefaultPricing uses for the generic default.
        /// </summary>
        public long ProductId { get; set; }
        public PriceLevelType PriceLevelType { get; set; }
        public decimal RentalTaxRate { get; set; }
        public decimal PurchaseTaxRate { get; set; }
        public string State { get; set; }

        public object Scrub()
        {
            return this.ToJson();
        }
    }

    /// <summary>
    /// API Response for GetProductPricing
    /// </summary>
    public class GetProductPricingResponse : ApiBaseResponse, IMessageScrub
    {
        /// <summary>
        /// The whole pricing object is deserialized from the response body.
        /// </summary>
        public ProductPricing ProductPricing { get; set; }

        public object Scrub()
        {
            return this.ToJson();
        }
    }

    /// <summary>
    /// FormatPricing
    /// </summary>
    public class FormatPricing
    {
        /// <summary>
        /// Price Level
        /// </summary>
        public PriceLevelType Name { get; set; }

        /// <summary>
        /// Product Prices
        /// </summary>        
        public IList<KCSRentalPricing> Prices { get; set; }
    }

    /// <summary>
    /// KCSRentalPricing
    /// </summary>
    public class KCSRentalPricing
    {
        /// <summary>
        /// Pricing Id
        /// </summary>
        [JsonIgnore]
        public long PricingId { get; set; }

        /// <summary>
        /// Product Price Id
        /// </summary>
        [JsonIgnore]
        public long ProductPriceId { get; set; }

        /// <summary>
        /// Price Start Date
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// Price End Date
        /// </summary>
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// Product Attributes
        /// </summary>
        public short? Attributes { get; set; }

        /// <summary>
        /// Price Level
        /// </summary>
        public PriceLevelType PriceLevelType { get; set; }
        
        /// <summary>
        /// Price Level Name Value 
        /// </summary>
        public string PriceLevelTypeValue { get; set; }

        /// <summary>
        /// Location Rank
        /// </summary>
        public int LocationRank { get; set; }

        /// <summary>
        /// Initial Charge
        /// </summary>
        public decimal InitialNight { get; set; }

        /// <summary>
        /// Initial Days
        /// </summary>
        public int InitialDays { get; set; }

        /// <summary>
        /// Extra Night
        /// </summary>
        public decimal ExtraNight { get; set; }

        /// <summary>
        /// Non Return Days
        /// </summary>
        public int NonReturnDays { get; set; }

        /// <summary>
        /// Non Return Price
        /// </summary>
        public decimal NonReturnPrice { get; set; }
        
        /// <summary>
        /// Expire Price
        /// </summary>
        public decimal ExpirePrice { get; set; }

        /// <summary>
        /// Copies the price fields and attributes only, and leaves out dates, price level and
        /// location rank. DefaultInitialNight and DefaultExtraNight start equal to InitialNight and
        /// ExtraNight, so the two pairs agree until something changes the current values.
        /// </summary>
        internal ProductRentalPrice ToProductRentalPrice()
        {
            // PricingId and ProductPriceId carry JsonIgnore, so Newtonsoft does not fill them from
            // the response; they stay 0 unless set in code.
            return new ProductRentalPrice()
            {
                InitialNight = this.InitialNight,
                ExtraNight = this.ExtraNight,
                InitialDays = this.InitialDays,
                ExpirePrice = this.ExpirePrice,
                NonReturnDays = this.NonReturnDays,
                NonReturnPrice = this.NonReturnPrice,
                Attributes = this.Attributes,
                DefaultInitialNight = this.InitialNight,
                DefaultExtraNight = this.ExtraNight,
            };
        }
    }

    /// <summary>
    /// RentalPricingByPrice
    /// </summary>
    public class RentalPricingByPrice
    {
        /// <summary>
        /// Price Start Date
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// Price End Date
        /// </summary>
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// Product Attributes
        /// </summary>
        public short? Attributes { get; set; }

        /// <summary>
        /// Price Levels
        /// </summary>
        public List<PriceLevel> PriceLevel { get; set; }

        /// <summary>
        /// Location Rank
        /// </summary>
        public int LocationRank { get; set; }

        /// <summary>
        /// Initial Charge
        /// </summary>
        public decimal InitialNight { get; set; }

        /// <summary>
        /// Initial Days
        /// </summary>
        public int InitialDays { get; set; }

        /// <summary>
        /// Extra Night
        /// </summary>
        public decimal ExtraNight { get; set; }

        /// <summary>
        /// Non Return Days
        /// </summary>
        public int NonReturnDays { get; set; }

        /// <summary>
        /// Non Return Price
        /// </summary>
        public decimal NonReturnPrice { get; set; }
        
        /// <summary>
        /// Expire Price
        /// </summary>
        public decimal ExpirePrice { get; set; }

        /// <summary>
        /// Same copy as KCSRentalPricing.ToProductRentalPrice: the dates and the PriceLevel list
        /// are not carried over, and the defaults mirror the current night prices.
        /// </summary>
        internal ProductRentalPrice ToProductRentalPrice()
        {
            return new ProductRentalPrice()
            {
                InitialNight = this.InitialNight,
                ExtraNight = this.ExtraNight,
                InitialDays = this.InitialDays,
                ExpirePrice = this.ExpirePrice,
                NonReturnDays = this.NonReturnDays,
                NonReturnPrice = this.NonReturnPrice,
                Attributes = this.Attributes,
                DefaultInitialNight = this.InitialNight,
                DefaultExtraNight = this.ExtraNight,
            };
        }

    }

    /// <summary>
    /// PurchasePricingByPrice
    /// </summary>
    public class PurchasePricingByPrice
    {
        /// <summary>
        /// Price Start Date
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// Price End Date
        /// </summary>
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// Purchase Price
        /// </summary>
        public decimal PurchasePrice { get; set; }

        /// <summary>
        /// Titles
        /// </summary>
        public List<long> Titles { get; set; }

        /// <summary>
        /// Only PurchasePrice is copied; the title list and date range stay on this row.
        /// </summary>
        internal ProductPurchasePrice ToProductPurchasePrice()
        {
            return new ProductPurchasePrice()
            {
                PurchasePrice = this.PurchasePrice
            };
        }
    }


    /// <summary>
    /// PriceLevel
    /// </summary>
    public class PriceLevel
    {
        /// <summary>
        /// Price Level
        /// </summary>
        public PriceLevelType PriceLevelType { get; set; }

        /// <summary>
        /// Price Level Name Value 
        /// </summary>
        public string PriceLevelTypeValue { get; set; }
    }    
}
