/*
 * Provides the shared alerting step for the HTTP queue's background services. Subclasses supply
 * ExecuteAsync and call SendAlert, which builds a kiosk alert and posts it to the configured
 * service URL through the injected HTTP service.
 */
using KioskClientService.API.App;
using KioskClientService.API.Models.DataModels;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Serilog;
using System;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.HttpQueue
{
    abstract class HttpQueueAlertingService : BackgroundService
    {
        private const int HttpQueueServiceAlertType = 9;
        private readonly string _url;
        private readonly IHttpService _httpService;

        protected readonly long _kioskId;

        // we cant use the the scoped HttpService here since it requires _scoped_ helpers to be injected
        public HttpQueueAlertingService(IOptions<AppSettings> options, IStoreService store, IHttpService httpSservice)
        {
            _url = options.Value.ServiceUrl;
            // Read once at construction, so every alert from this instance carries the kiosk id
            // the store reported at startup.
            _kioskId = store.KioskId;

            _httpService = httpSservice;
        }

        protected async Task SendAlert(string subAlertType, string message)
        {
            // One instant feeds both timestamps, so the UTC value and the local text describe the
            // same moment.
            var dateTimeNow = DateTime.Now;

            var kioskAlertRequest = new KioskAlertRequest
            {
                UniqueId = Guid.NewGuid(),
                KioskId = _kioskId,
                CreatedOn = dateTimeNow.ToUniversalTime(),
                CreatedOnLocal = dateTimeNow.ToString(),
                AlertType = HttpQueueServiceAlertType,
                SubAlertType = subAlertType,
                AlertMessage = message
            };

            // The response is not inspected and no exception is caught here, so a failure surfaces
            // in the caller's loop.
            await _httpService.SendRequest<ApplicationResponse>(_url, $"api/data/kioskalert", kioskAlertRequest, System.Net.Http.HttpMethod.Post, null, true);

        }
    }
}
