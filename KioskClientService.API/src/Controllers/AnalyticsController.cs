/*
 * Accepts an ad timeout event posted by the kiosk, logs it as JSON and passes it to the analytics
 * service, then answers with an empty acknowledgement object.
 */
using System.Threading.Tasks;
using KioskClientService.API.App;
using KioskClientService.API.Models;
using KioskClientService.API.Services.Analytics.Vistar.Request;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace KioskClientService.API.Controllers
{
    [Route("api/analytics")]
    [ApiController]
    public class AnalyticsController : ControllerBase
    {
        private readonly ILogger<AnalyticsController> _logger;
        private readonly IAnalyticsService _analyticsService;

        public AnalyticsController(ILogger<AnalyticsController> logger, IAnalyticsService analyticsService)
        {
            _logger = logger;
            _analyticsService = analyticsService;
        }

        [HttpPost]
        [Route("getadtimeoutevent")]
        public async Task<ActionResult<GetAdTimeoutEvent>> GetAdTimeoutEvent(GetAdTimeoutEvent timeoutEvent)
        {
            // The null-conditional call skips both the logging and the ToJson serialization when
            // no logger was injected.
            _logger?.LogInfoWithSource(timeoutEvent.ToJson());
            await _analyticsService.GetAdTimeoutEvent(timeoutEvent);

            // The reply never carries data from the service; if the service throws, the exception
            // propagates and this line is not reached.
            return new OkObjectResult(new GetAdTimeoutEventResponse());
        }
    }
}
