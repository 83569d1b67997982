/*
 * Registers the welcome screen service and its job as scoped, so each job run gets fresh instances
 * while the service's static timing state carries over.
 */
using Microsoft.Extensions.DependencyInjection;

namespace KioskClientService.API.Services.WelcomeScreen
{
    public static class WelcomeScreenAssetsExtensions
    {
        public static IServiceCollection AddWelcomeScreenAssets(this IServiceCollection services)
        {
            return services
                .AddScoped<IWelcomeScreenAssetsService, WelcomeScreenAssetsService>()
                .AddScoped<WelcomeScreenAssetsJob>();
        }
    }
}
