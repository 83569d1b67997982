/*
 * Runs as a Coravel invocable. Each run asks the subscription service to refresh, and the service
 * decides whether an update is needed; an entry is logged before and after the awaited call.
 */
using Coravel.Invocable;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.Subscription
{
    public class SubscriptionJob : IInvocable
    {
        public SubscriptionJob(ILogger<SubscriptionJob> logger, ISubscriptionService subscriptionService)
        {
            _logger = logger;
            _subscriptionService = subscriptionService;
        }

        public async Task Invoke()
        {
            _logger.LogInfoWithSource("Invoking Subscription Job to see if updates are needed");
            // Awaited so that Finished is logged only after the refresh check ends; if the check
            // throws, that entry is skipped.
            await _subscriptionService.RefreshIfNeeded();
            _logger.LogInfoWithSource("Finished");
        }

        ILogger<SubscriptionJob> _logger;
        ISubscriptionService _subscriptionService;
    }
}
