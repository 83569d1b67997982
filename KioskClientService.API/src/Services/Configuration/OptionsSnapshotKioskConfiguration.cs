/*
 * Exposes kiosk configuration through IOptionsSnapshot<KioskConfigurationSettings>, which binds
 * the settings once per scope, so each newly resolved instance sees the configuration current at
 * that time. ConfigurationJob takes this variant so it can compare versions between runs.
 */
using KioskClientService.API.Services.Encryption;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace KioskClientService.API.Services.Configuration
{
    public class OptionsSnapshotKioskConfiguration : BaseKioskConfiguration, IOptionsSnapshotKioskConfiguration
    {
        public OptionsSnapshotKioskConfiguration(ILogger<OptionsSnapshotKioskConfiguration> logger, 
                                                    IOptionsSnapshot<KioskConfigurationSettings> optionsSnapshotKioskConfigurationSettings,
                                                    IEncryptionService encryptionService)
                                                    : base(logger, optionsSnapshotKioskConfigurationSettings, encryptionService) { }
    }
}
