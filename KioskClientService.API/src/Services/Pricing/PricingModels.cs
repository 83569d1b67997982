/*
 * Defines the pricing data shapes: persisted containers for format, rental and purchase pricing
 * lists, API responses that return those lists or a single product's pricing, and the requests
 * that ask for product pricing. Every response and request implements IMessageScrub, whose Scrub
 * result differs by type: list responses reduce to an item count, the product response to
 * shortened JSON, and requests to their full JSON.
 */
using KioskClientService.API.App;
using KioskClientService.API.Services.App;
using KioskClientService.API.Services.ProxyApi;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace KioskClientService.API.Services.Pricing
{
    /// <summary>
    /// Unlike the other two containers, this one exposes a concrete List rather than IList.
    /// </summary>
    public class DefaultPricingData : IPersistentData
    {
        public List<FormatPricing> FormatPricing { get; set; }
    }

    public class RentalPricingByPriceData : IPersistentData
    {
        public IList<RentalPricingByPrice> RentalPricing { get; set; }
    }

    public class PurchasePricingByPriceData : IPersistentData
    {
        public IList<PurchasePricingByPrice> PurchasePricing { get; set; }
    }

    /// <summary>
    /// Scrub logs only the count; a null list prints an empty count.
    /// </summary>
    public class GetRentalDefaultPricingResponse : ApiBaseResponse, IMessageScrub
    {
        public IList<FormatPricing> FormatPricing { get; set; }

        public object Scrub()
        {
            return $"ForrmatPricing count: {FormatPricing?.Count}";
        }
    }

    public class GetRentalPricingByPriceResponse : ApiBaseResponse, IMessageScrub
    {
        public IList<RentalPricingByPrice> RentalPricing { get; set; }
        /// <summary>
        /// Only the count is logged, so the pricing entries themselves never appear in the Scrub
        /// output.
        /// </summary>
        public object Scrub()
        {
            return $"RentalPricing count: {RentalPricing?.Count}";
        }
    }


    public class GetPurchasePricingByPriceResponse : ApiBaseResponse, IMessageScrub
    {
        public IList<PurchasePricingByPrice> PurchasePricing { get; set; }

        public object Scrub()
        {
            return $"PurchasePricing count: {PurchasePricing?.Count}";
        }
    }

    public class GetProductPricingResponse : ApiBaseResponse, IMessageScrub
    {
        /// <summary>
        /// A single object rather than a list, so Scrub serializes and truncates it instead of
        /// counting.
        /// </summary>
        public ProductPricing ProductPricing { get; set; }

        /// <summary>
        /// Logs the serialized response shortened to 80 characters.
        /// </summary>
        public object Scrub()
        {
            return this.ToJson().EllipseAt(80);
        }
    }

    public class ProductPricingRequest : IMessageScrub
    {
        /// <summary>
        /// Validation rejects ids below 1, though the property is a long and the upper bound is
        /// int.MaxValue.
        /// </summary>
        [ValueRange(1, int.MaxValue, ErrorMessage = "ProductId value {0} is not within the valid range of {1} and {2}")]
        public long ProductId { get; set; }
        public PriceLevelType PriceLevelType { get; set; }
        /// <summary>
        /// The tax rates and price level carry no validation attributes here; only ProductId and
        /// State are checked by annotations.
        /// </summary>
        public decimal RentalTaxRate { get; set; }
        public decimal PurchaseTaxRate { get; set; }
        [Required(ErrorMessage = "State is required")]
        public string State { get; set; }

        /// <summary>
        /// The full request is logged as JSON.
        /// </summary>
        public object Scrub()
        {
            return this.ToJson();
        }
    }

    /// <summary>
    /// Carries the same level, rates and State as ProductPricingRequest but no ProductId, so it has
    /// no range check.
    /// </summary>
    public class ProductPriceLevelPricingRequest : IMessageScrub
    {
        public PriceLevelType PriceLevelType { get; set; }
        public decimal RentalTaxRate { get; set; }
        public decimal PurchaseTaxRate { get; set; }
        [Required(ErrorMessage = "State is required")]
        public string State { get; set; }

        public object Scrub()
        {
            // Logs the whole request, as ProductPricingRequest does.
            return this.ToJson();
        }
    }
}
