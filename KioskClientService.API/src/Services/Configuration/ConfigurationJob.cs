/*
 * Polls the kiosk configuration version and, when it differs from the version seen on the previous
 * call, logs the configuration and then refreshes the product-group sort order and the
 * subscription service, in that order. The last seen version lives in a static field, so every
 * instance shares it and it outlasts any single instance. The first call only records the version
 * and refreshes nothing.
 */
using Coravel.Invocable;
using KioskClientService.API.Services.ProductGroup;
using KioskClientService.API.Services.Subscription;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.Configuration
{
    public class ConfigurationJob : IConfigurationJob
    {
        private ILogger<ConfigurationJob> _logger { get; set; }
        private ISubscriptionService _subscriptionService { get; set; }
        private IProductGroupSortOrderService _productGroupSortOrderService { get; set; }
        private IKioskConfiguration _kioskConfiguration { get; set; }
        /// <summary>
        /// Zero means no version has been recorded yet.
        /// </summary>
        private static long _lastConfigurationVersion { get; set; }

        public ConfigurationJob(ILogger<ConfigurationJob> logger, 
                                IOptionsSnapshotKioskConfiguration optionsSnapshotKioskConfiguration,
                                ISubscriptionService subscriptionService, IProductGroupSortOrderService productGroupSortOrderService)
        {
            _kioskConfiguration = optionsSnapshotKioskConfiguration;
            _logger = logger;
            _subscriptionService = subscriptionService;
            _productGroupSortOrderService = productGroupSortOrderService;
        }

        public async Task Invoke()
        {
            // Example: the first call sees version 7, stores it and returns; a later call still
            // seeing 7 logs no change; a call seeing 8 stores 8 and refreshes.
            if (_lastConfigurationVersion == 0)
            {
                _lastConfigurationVersion = _kioskConfiguration.ConfigurationVersion;
                _logger.LogInfoWithSource($"Initializing {GetType().Name} configuration version to {_lastConfigurationVersion}");
                return;
            }

            if (_lastConfigurationVersion == _kioskConfiguration.ConfigurationVersion)
            {
                _logger.LogInfoWithSource($"Configuration version has not changed.  verion: {_lastConfigurationVersion}");
                return;
            }

            _logger.LogInformation($"Configuration version changed from {_lastConfigurationVersion} to {_kioskConfiguration.ConfigurationVersion}");
            // The version is stored before the refreshes run, so if a refresh throws, the next
            // call sees no change and does not repeat it.
            _lastConfigurationVersion = _kioskConfiguration.ConfigurationVersion;

            _kioskConfiguration.Log();
            await _productGroupSortOrderService?.RefreshIfNeeded();
            await _subscriptionService?.RefreshIfNeeded();
            _logger.LogInfoWithSource("Finished");
        }
    }
}
