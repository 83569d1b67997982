/*
 * Serves two POST endpoints under api/marketing. Email confirmation is handed entirely to the
 * marketing service. Kiosk opt-in calls the proxy API, runs the replay check with the HTTP queue
 * service, and then decides which response body to return. Both actions turn their result into an
 * action result through ToObjectResult.
 */
using System.Threading.Tasks;
using KioskClientService.API.Models;
using KioskClientService.API.Services.HttpQueue;
using KioskClientService.API.Services.Marketing;
using KioskClientService.API.Services.ProxyApi;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace KioskClientService.API.Controllers
{
    [Route("api/marketing")]
    [ApiController]
    public class MarketingController : ControllerBase
    {
        private readonly ILogger<MarketingController> _logger;
        private readonly IProxyApi _proxyApi;
        private readonly IMarketingService _marketingService;
        private readonly IHttpQueueService _httpQueueService;

        public MarketingController(ILogger<MarketingController> logger, IProxyApi proxyApi, IHttpQueueService httpQueueService, IMarketingService marketingService)
        {
            _logger = logger;
            _proxyApi = proxyApi;
            _httpQueueService = httpQueueService;
            _marketingService = marketingService;
        }

        [Route("emailconfirmation")]
        [HttpPost]
        [ProducesResponseType(200, Type = typeof(EmailConfirmationResponse))]
        public async Task<ActionResult<EmailConfirmationResponse>> EmailConfirmation(EmailConfirmationPayload payload)
        {
            // The null-conditional call lets the action run even when no logger was injected.
            _logger?.LogInfoWithSource("MarketingController.EmailConfirmation called.");
            var response = await _marketingService.EmailConfirmation(payload);
            return response.ToObjectResult();
        }

        [Route("kioskoptin")]
        [HttpPost]
        [ProducesResponseType(200, Type = typeof(KioskOptInResponse))]
        public async Task<ActionResult<KioskOptInResponse>> KioskOptIn(KioskOptInPayload payload)
        {
            _logger?.LogInfoWithSource("MarketingController.KioskOptIn called.");
            // The result carries a status code, a success flag and an optional typed body, all of
            // which are read below.
            var apiResponse = await _proxyApi.KioskOptIn(payload);
            // Unlike account updates, every opt-in goes through the replay check, with no Replay
            // flag on the payload deciding it.
            apiResponse.CheckAndReplay(payload.MessageId, ControllerContext.HttpContext.Request, _httpQueueService);
            KioskOptInResponse response;
            // Any non-null body is returned whatever the status. Only a missing body leads to a
            // response built here.
            if (apiResponse.IsSuccessStatusCode && apiResponse.Response != null)
            {
                response = apiResponse.Response;
            }
            else if (apiResponse.Response == null)
            {
                // This branch covers both success and failure without a body. For example, an
                // upstream 503 with no body yields a response holding the payload's MessageId and
                // StatusCode 503.
                response = new KioskOptInResponse {MessageId = payload.MessageId, StatusCode = (int) apiResponse.StatusCode};
            }
            else
            {
                // A failed call with a body passes the upstream response through as it is, the
                // same as on success.
                response = apiResponse.Response;
            }
            
            return response.ToObjectResult();
        }
    }
}
