/*
 * Declares the kiosk client service pricing contract. It has a flag for whether this pricing is
 * enabled and a call that caches pricing. It also has local lookups for either one product's
 * pricing or the default pricing of a price level type. Both lookups take rental and purchase tax
 * rates plus a state, and they return ProductPricing.
 */
using System.Collections.Concurrent;
using Brarito.Core;
using Brarito.Rental.Services.Configuration;
using ProductPricing.Model;
using Brarito.Rental.Model.KioskClientService.Pricing;
using Brarito.Rental.Model.Pricing;
using Brarito.Rental.Services.Pricing.FileCacheData;
using Brarito.Rental.Model.Rental;
using Brarito.Rental.Services.Inventory;

namespace Brarito.Rental.Services.Pricing
{
    public interface IKioskClientServicePricing
    {
        /// <summary>
        /// Get the kiosk service flag.
        /// </summary>
        bool IsKCSPricingEnabled { get; }

        /// <summary>
        /// Caches the pricing.
        /// </summary>
        /// <returns></returns>
        void CachePricing();

        ProductPricing GetLocalProductPricing(
            long productId, PriceLevelType priceLevelType, decimal rentalTaxRate, decimal purchaseTaxRate, string state);

        ProductPricing GetLocalProductDefaultPricing(
            PriceLevelType priceLevelType, decimal rentalTaxRate, decimal purchaseTaxRate, string state);
    }
}
