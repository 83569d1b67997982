/*
 * Scheduled invocable that checks whether pricing is active in the kiosk default configuration
 * and, if so, waits a random delay and then asks the pricing service to refresh if needed. When
 * pricing is inactive it logs and returns without delaying or calling the service.
 */
using Coravel.Invocable;
using KioskClientService.API.Services.Configuration;
using KioskClientService.API.Services.ProductCatalog;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.Pricing
{
    public class PricingJob : IInvocable
    {
        public const int TimerIntervalMinutes = 5;

        private ILogger<PricingJob> _logger;
        private readonly IPricingService _pricingService;
        private readonly IKioskConfiguration _kioskConfiguration;

        public PricingJob(ILogger<PricingJob> logger,
            IPricingService pricingService,
            IOptionsSnapshotKioskConfiguration optionsSnapshotKioskConfiguration)
        {
            _logger = logger;
            _pricingService = pricingService;
            _kioskConfiguration = optionsSnapshotKioskConfiguration;
        }

        public async Task Invoke()
        {
            if (!_kioskConfiguration.KioskClientDefault.PricingActive)
            {
                _logger.LogInfoWithSource("Pricing is not active");
                return;
            }

            // Random.Next(300000) yields 0 to 299999 milliseconds, so the wait is always under
            // five minutes; for example 125000 is logged as 02:05.
            var maxWaitTime = new Random().Next(300000);
            _logger.LogInfoWithSource("Waiting random time of " + TimeSpan.FromMilliseconds(maxWaitTime).ToString(@"mm\:ss") + " before calling RefreshIfNeeded");
            await Task.Delay(maxWaitTime);

            _logger.LogInfoWithSource("Invoking pricing Job to see if updates are needed");
            await _pricingService.RefreshIfNeeded();
            
            _logger.LogInfoWithSource("Finished");
        }
    }
}
