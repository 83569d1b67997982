/*
 * Watches how many requests are waiting in the on-disk HTTP queue and raises an alert while that
 * count exceeds a configured limit. Each pass reads HttpQueueInternals.Depth and calls the
 * inherited SendAlert when over the limit. Any failure is logged and swallowed so polling
 * continues. The loop ends when the host's cancellation token fires during the delay.
 */
using KioskClientService.API.App;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Serilog;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.HttpQueue
{
    class HttpQueueDepthService : HttpQueueAlertingService
    {
        private readonly TimeSpan _pollingInMinutes;
        private readonly int _depthToAlert;

        // we cant use the the scoped HttpService here since it requires _scoped_ helpers to be injected
        public HttpQueueDepthService(IOptions<AppSettings> options, IStoreService store, IHttpService httpService) :
            base(options, store, httpService)
        {
            _depthToAlert = options.Value.HttpQueueDepthToAlert;
            // Minutes beyond 59 roll into hours, so a setting of 90 gives an interval of one hour
            // thirty minutes.
            _pollingInMinutes = new TimeSpan(hours: 0,
                minutes: options.Value.HttpQueueDepthPollingIntervalMinutes, seconds: 0);
        }


        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            while (!stoppingToken.IsCancellationRequested)
            {
                try
                {
                    var depth = HttpQueueInternals.Depth();

                    // The test is strictly greater. With a limit of 10, ten queued files raise
                    // nothing and eleven raise an alert. The alert repeats on every poll while the
                    // depth stays above the limit.
                    if (depth > _depthToAlert)
                    {
                        Log.Information($"HttpQueueDepthService.ExecuteAsync() - queue depth is over {_depthToAlert}, sending alert");

                        await SendAlert("HttpQueueDepth", $"KCS http queue depth for kiosk: {_kioskId} is over threshold of {_depthToAlert}");
                    }
                }
                catch (Exception exception)
                {
                    Log.Error(exception, "HttpQueueDepthService.ExecuteAsync() - exception occured!");
                }

                await Task.Delay(_pollingInMinutes, stoppingToken);
            }
        }
    }
}
