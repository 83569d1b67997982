/*
 * Registers the pricing service and the pricing job with dependency injection as scoped services,
 * each method returning the collection for chaining.
 */
using Microsoft.Extensions.DependencyInjection;

namespace KioskClientService.API.Services.Pricing
{
    public static class PricingExtensions
    {
        public static IServiceCollection AddPricingService(this IServiceCollection services)
        {
            return services.AddScoped<IPricingService, PricingService>();
        }

        public static IServiceCollection AddPricingJob(this IServiceCollection services)
        {
            return services.AddScoped<PricingJob>();
        }
    }
}
