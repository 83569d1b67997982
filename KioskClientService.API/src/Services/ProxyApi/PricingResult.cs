using KioskClientService.API.App;
using KioskClientService.API.Models;
using KioskClientService.API.Services.Pricing;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace KioskClientService.API.Services.ProxyApi
{
    /// <summary>
    /// Response object for kiosk rental default product pricing.
    /// </summary>
    public class KioskRentalDefaultPricingResponse : ApiBaseResponse
    {
        /// <summary>
        /// Gets or sets the list of price format products.
        /// </summary>
        /// <value>
        /// The list of kiosk default product price format products.
        /// </value>
        public IList<FormatPricing> FormatPricing { get; set; }

        /// <summary>
        /// Logs only the count, so no prices are written. Throws if FormatPricing is null.
        /// </summary>
        public object Scrub()
        {
            return $"FormatPricing count: {this.FormatPricing.Count}";
        }
    }

    /// <summary>
    /// Response object for kiosk rental product pricing by price.
    /// </summary>
    public class KioskRentalPricingByPriceResponse : ApiBaseResponse
    {
        /// <summary>
        /// Gets or sets the list of price format products.
        /// </summary>
        /// <value>
        /// The list of kiosk default product price format products.
        /// </value>
        public IList<RentalPricingByPrice> RentalPricing { get; set; }

        /// <summary>
        /// Logs only the count. Throws if RentalPricing is null.
        /// </summary>
        public object Scrub()
        {
            return $"RentalPricing count: {this.RentalPricing.Count}";
        }
    }

    /// <summary>
    /// Response object for kiosk purchase product pricing by price.
    /// </summary>
    public class KioskPurchasePricingByPriceResponse : ApiBaseResponse
    {
        /// <summary>
        /// Gets or sets the list of price format products.
        /// </summary>
        /// <value>
        /// The list of kiosk default product price format products.
        /// </value>
        public IList<PurchasePricingByPrice> PurchasePricing { get; set; }

        /// <summary>
        /// Logs only the count. Throws if PurchasePricing is null.
        /// </summary>
        public object Scrub()
        {
            return $"PurchasePricing count: {this.PurchasePricing.Count}";
        }
    }

    public class FormatPricing
    {
        public PriceLevelType Name { get; set; }
        public IList<RentalPricing> Prices { get; set; }
    }
    public class RentalPricing
    {
        /// <summary>
        /// These ids are internal only and are not serialized.
        /// </summary>
        [JsonIgnore]
        public long PricingId { get; set; }

        [JsonIgnore]
        public long ProductPriceId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public short? Attributes { get; set; }
        public PriceLevelType PriceLevelType { get; set; }
        public string PriceLevelTypeValue { get; set; }
        public int LocationRank { get; set; }
        public decimal InitialNight { get; set; }
        public int InitialDays { get; set; }
        public decimal ExtraNight { get; set; }
        public int NonReturnDays { get; set; }
        public decimal NonReturnPrice { get; set; }
        public decimal ExpirePrice { get; set; }

        /// <summary>
        /// The default night prices start out equal to the current initial and extra night prices.
        /// </summary>
        internal ProductRentalPrice ToProductRentalPrice()
        {
            return new ProductRentalPrice
            {
                InitialNight = InitialNight,
                ExtraNight = ExtraNight,
                InitialDays = InitialDays,
                ExpirePrice = ExpirePrice,
                NonReturnDays = NonReturnDays,
                NonReturnPrice = NonReturnPrice,
                Attributes = Attributes,
                DefaultInitialNight = InitialNight,
                DefaultExtraNight = ExtraNight
            };
        }
    }
    /// <summary>
    /// The same rental price applies to every price level in PriceLevel.
    /// </summary>
    public class RentalPricingByPrice
    {
        public DateTime StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public short? Attributes { get; set; }
        public List<PriceLevel> PriceLevel { get; set; }
        public int LocationRank { get; set; }
        public decimal InitialNight { get; set; }
        public int InitialDays { get; set; }
        public decimal ExtraNight { get; set; }
        public int NonReturnDays { get; set; }
        public decimal NonReturnPrice { get; set; }
        public decimal ExpirePrice { get; set; }

        internal ProductRentalPrice ToProductRentalPrice()
        {
            return new ProductRentalPrice
            {
                InitialNight = InitialNight,
                ExtraNight = ExtraNight,
                InitialDays = InitialDays,
                ExpirePrice = ExpirePrice,
                NonReturnDays = NonReturnDays,
                NonReturnPrice = NonReturnPrice,
                Attributes = Attributes,
                DefaultInitialNight = InitialNight,
                DefaultExtraNight = ExtraNight
            };
        }
    }

    public class PurchasePricingByPrice
    {
        public DateTime StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public decimal PurchasePrice { get; set; }
        public List<long> Titles { get; set; }

        /// <summary>
        /// Only the price is copied; the dates and titles are not used.
        /// </summary>
        internal ProductPurchasePrice ToProductPurchasePrice()
        {
            return new ProductPurchasePrice
            {
                PurchasePrice = PurchasePrice
            };
        }
    }

    public class PriceLevel
    {
        public PriceLevelType PriceLevelType { get; set; }
        public string PriceLevelTypeValue { get; set; }
    }
}
