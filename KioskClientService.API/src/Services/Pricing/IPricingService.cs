/*
 * Declares management of the pricing cache. Default rental, rental-by-price and purchase-by-price
 * pricing each have refresh, refresh-if-needed, get and delete operations. Product prices are
 * resolved from a price level, the rental and purchase tax rates, and a state.
 */
using KioskClientService.API.Services.ProxyApi;
using System;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.Pricing
{
    /// <summary>
    /// Marked [Flags] over a short, so values combine bitwise. PriceTest takes the lowest bit,
    /// value 1, and HasFlag(PricingAttributes.PriceTest) tests for it.
    /// </summary>
    [Flags] public enum PricingAttributes : short
    {
        PriceTest = 0b_0000_0001,
    }

    public interface IPricingService
    {
        Task RefreshPricing();
        Task RefreshDefaultPricing();
        Task RefreshRentalPricingByPrice();
        Task RefreshPurchasePricingByPrice();
        Task RefreshIfNeeded();
        Task RefreshDefaultPricingIfNeeded();
        Task RefreshRentalPricingByPriceIfNeeded();
        Task RefreshPurchasdePricingByPriceIfNeeded();
        Task<GetRentalDefaultPricingResponse> GetRentalDefaultPricing();
        Task<GetRentalPricingByPriceResponse> GetRentalPricingByPrice();
        Task<GetPurchasePricingByPriceResponse> GetPurchasePricingByPrice();
        void DeleteAllPricing();
        void DeleteRentalDefaultPricing();
        void DeleteRentalPricingByPrice();
        void DeletePurchasePricingByPrice();
        /// <summary>
        /// GetProductDefaultPricing takes the same inputs except the product id.
        /// </summary>
        Task<GetProductPricingResponse> GetProductPricing(long productId, PriceLevelType priceLevelType, decimal rentalTaxRate, decimal purchaseTaxRate, string state);
        Task<GetProductPricingResponse> GetProductDefaultPricing(PriceLevelType priceLevelType, decimal rentalTaxRate, decimal purchaseTaxRate, string state);
    }
}
