/*
 * Exposes kiosk configuration through IOptionsMonitor<KioskConfigurationSettings>, whose
 * CurrentValue follows reloads of the underlying configuration. All behavior is left to
 * BaseKioskConfiguration, which receives the logger, the monitor and the encryption service.
 */
using KioskClientService.API.Services.Encryption;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace KioskClientService.API.Services.Configuration
{
    public class OptionsMonitorKioskConfiguration : BaseKioskConfiguration, IOptionsMonitorKioskConfiguration
    {
        public OptionsMonitorKioskConfiguration(ILogger<OptionsMonitorKioskConfiguration> logger, 
                                                    IOptionsMonitor<KioskConfigurationSettings> optionsMonitorKioskConfigurationSettings,
                                                    IEncryptionService encryptionService)
                                                    : base(logger, optionsMonitorKioskConfigurationSettings, encryptionService) { }
    }
}
