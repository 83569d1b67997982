/*
 * Exposes three POST endpoints that hand application start, application end and view state change
 * notifications to the application service, each awaiting the service call and then replying with
 * a fresh empty response object.
 */
using System.Threading.Tasks;
using KioskClientService.API.App;
using KioskClientService.API.Services.App;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace KioskClientService.API.Controllers
{
    [Route("api/application")]
    [ApiController]
    public class ApplicationController : ControllerBase
    {
        private readonly ILogger<ApplicationController> _logger;
        private readonly IApplicationService _applicationService;

        public ApplicationController(ILogger<ApplicationController> logger,
            IApplicationService applicationService)
        {
            _logger = logger;
            _applicationService = applicationService;
        }

        [HttpPost("start")]
        public async Task<ActionResult<ApplicationResponse>> StartApplication()
        {
            await _applicationService.Start();

            // The body is a new ApplicationResponse with nothing taken from the service; if Start
            // throws, the exception propagates and this reply is not sent.
            return new OkObjectResult(new ApplicationResponse());
        }

        [HttpPost("end")]
        public async Task<ActionResult<ApplicationResponse>> EndApplication()
        {
            await _applicationService.End();

            return new OkObjectResult(new ApplicationResponse());
        }

        [HttpPost("viewchangedevent")]
        public async Task<ActionResult<ViewShowResponse>> ViewChangedEvent(ViewStateChangedEvent e)
        {
            await _applicationService.ViewChangedEvent(e);

            // The posted event is forwarded unchanged; [ApiController] infers that this complex
            // parameter is bound from the request body.
            return new OkObjectResult(new ViewShowResponse());
        }
    }
}
