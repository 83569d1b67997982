/*
 * Registers the cache as a singleton, so every scoped DualService shares one set of cached
 * quantities and tracked ids.
 */
using Microsoft.Extensions.DependencyInjection;

namespace KioskClientService.API.Services.Dual
{
    public static class DualExtensions
    {
        public static IServiceCollection AddDualService(this IServiceCollection services)
        {
            return services
                .AddSingleton<IDualCacheService, DualCacheService>()
                .AddScoped<IDualService, DualService>();
        }
    }
}
