/*
 * Connects the kiosk configuration section to dependency injection.
 */
using KioskClientService.API.Services.Configuration;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace KioskClientService.API.App
{
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Binds the kiosk configuration settings section and registers the option accessors
        /// </summary>
        /// <param name="services"></param>
        /// <param name="configuration"></param>
        public static void AddKioskConfiguration(this IServiceCollection services, IConfiguration configuration)
        {
            // Binds the "KioskConfigurationSettings" section; if that section is missing, the
            // properties keep their default values.
            services.Configure<KioskConfigurationSettings>(configuration.GetSection("KioskConfigurationSettings"));

            // The lifetimes match those the framework uses: singleton for IOptions, scoped for
            // IOptionsSnapshot and singleton for IOptionsMonitor.
            services.AddSingleton<IOptionsKioskConfiguration, OptionsKioskConfiguration>();
            services.AddScoped<IOptionsSnapshotKioskConfiguration, OptionsSnapshotKioskConfiguration>();
            services.AddSingleton<IOptionsMonitorKioskConfiguration, OptionsMonitorKioskConfiguration>();
        }
    }
}
