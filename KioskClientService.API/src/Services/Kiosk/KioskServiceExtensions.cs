/*
 * Registers KioskService as the scoped IKioskService, together with the proxy API services. It
 * returns the same collection so registrations can be chained.
 */
using KioskClientService.API.Services.ProxyApi;
using Microsoft.Extensions.DependencyInjection;

namespace KioskClientService.API.Services.Kiosk
{
    public static class KioskServiceExtensions
    {
        public static IServiceCollection AddKioskService(this IServiceCollection services)
        {
            services
                .AddProxyApiService()
                .AddScoped<IKioskService, KioskService>();

            return services;
        }

    }
}
