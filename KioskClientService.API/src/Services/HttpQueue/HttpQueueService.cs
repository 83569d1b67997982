using KioskClientService.API.App;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.HttpQueue
{
    /// <summary>
    /// Replays queued requests one per cycle. The delay halves after a success or an empty queue,
    /// and doubles after a failure, clamped to the configured min and max milliseconds. For
    /// example, with 1000 and 60000: 1000, 2000, 4000 and so on up to 60000.
    /// </summary>
    class HttpQueueService : HttpQueueAlertingService
    {
        private readonly int _minPollingInterval;
        private readonly int _maxPollingInterval;
        private int _pollingInterval;
        private readonly IHttpService _httpService;
        private readonly int _retryThreshold;

        // we cant use the the scoped HttpService here since it requires _scoped_ helpers to be injected
        public HttpQueueService(IOptions<AppSettings> options, IStoreService store, IHttpService httpService) :
            base(options, store, httpService)
        {
            _pollingInterval = _minPollingInterval = options.Value.HttpQueuePollingInterval;
            _maxPollingInterval = options.Value.HttpQueueMaxPollingInterval;
            _retryThreshold = options.Value.HttpQueueAlertRetryThreshold;
            _httpService = httpService;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            while (!stoppingToken.IsCancellationRequested)
            {
                try
                {
                    if (HttpQueueInternals.Dequeue(out var request))
                    {
                        // A request with no metadata is neither sent nor finalized, so it stays
                        // queued and is retried each cycle.
                        if (request.Request != null)
                        {
                            // only alert when we've hit the threshold, we don't want to spam for failing requests forever
                            await AlertRequestAtReplayThreshold(request);

                            // leverage our existing timeout setting since we don't really care yet on the actual client response we won't
                            // tie up the thread too long.  that response is just for informational or an internal callback on replay
                            _httpService.Timeout = _pollingInterval - 1000;
                            // A null response here throws, and the catch handles it. The interval
                            // is then left unchanged.
                            var response = await _httpService.SendRequest<ApplicationResponse>(request.Request.ToHttpRequestMessage(), true);

                            // just increment/decrement our sleep 'confidence', that is polling counter
                            if (response.IsSuccessStatusCode)
                            {
                                _pollingInterval = Math.Max(_minPollingInterval, _pollingInterval / 2);
                            }
                            else
                            {
                                _pollingInterval = Math.Min(_maxPollingInterval, _pollingInterval * 2);
                                // The logged interval is in milliseconds, even though the message
                                // says seconds.
                                Log.Information($"HttpQueueService.ExecuteAsync() - request {request.Id} failed with status code: {response.StatusCode}, falling back polling interval to {_pollingInterval} seconds");
                            }
                        }
                    }
                    else
                    {
                        // When Dequeue fails because a file is unreadable, the interval also
                        // shrinks, the same as for an empty queue.
                        _pollingInterval = Math.Max(_minPollingInterval, _pollingInterval / 2);
                    }

                    request = null;
                }
                catch (Exception exception)
                {
                    Log.Error(exception, "HttpQueueService.ExecuteAsync() - exception occured!");
                }

                await Task.Delay(_pollingInterval, stoppingToken);
            }
        }

        private async Task AlertRequestAtReplayThreshold(HttpQueueServiceRequest request)
        {
            Log.Information($"HttpQueueService.AlertRequestAtReplayThreshold() - request.Retries: {request.Retries}");

            // An alert fires at each multiple of the threshold, for example at retries 5, 10 and
            // 15 with a threshold of 5. A threshold of 0 makes the modulo throw.
            if (request.Retries > 0 && request.Retries % _retryThreshold == 0)
            {
                var message = $"Request {request.Id} has been retried {request.Retries} times on kiosk {_kioskId}";

                Log.Information($"HttpQueueService.AlertRequestAtReplayThreshold() - {message}, sending alert");
                await SendAlert("HttpQueueRetryThreshold", message);
            }
        }
    }
}
