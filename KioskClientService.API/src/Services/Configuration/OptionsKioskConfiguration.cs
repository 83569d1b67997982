/*
 * Exposes kiosk configuration through IOptions<KioskConfigurationSettings>, which binds the
 * settings once and keeps that value for the life of the application, so later configuration
 * changes are not seen. BaseKioskConfiguration does all the work.
 */
using KioskClientService.API.Services.Encryption;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace KioskClientService.API.Services.Configuration
{
    public class OptionsKioskConfiguration : BaseKioskConfiguration, IOptionsKioskConfiguration
    {
        public OptionsKioskConfiguration(ILogger<OptionsKioskConfiguration> logger, 
                                            IOptions<KioskConfigurationSettings> optionsKioskConfigurationSettings,
                                            IEncryptionService encryptionService)
                                            : base(logger, optionsKioskConfigurationSettings, encryptionService) { }
    }
}
