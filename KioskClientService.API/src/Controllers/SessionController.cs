/*
 * Exposes three POST endpoints that forward kiosk session lifecycle events (creating a session,
 * starting a user interaction and ending the session) to the injected session service. Each
 * endpoint replies with a new, empty SessionResponse and reads nothing back from the service.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using KioskClientService.API.Services.Ads;
using KioskClientService.API.Services.Session;
using KioskClientService.API.Services.TestData;

namespace KioskClientService.API.Controllers
{
    [ApiController]
    [Route("api/session")]
    public class SessionController : ControllerBase
    {
        private readonly ILogger _logger;
        private readonly ISessionService _sessionService;

        public SessionController(ILogger<AdsController> logger, ISessionService sessionService)
        {
            _logger = logger;
            _sessionService = sessionService;
        }

        #region endpoints

        [HttpPost()]
        [ProducesResponseType(typeof(SessionResponse), 200)]
        public ActionResult<SessionResponse> CreateKioskSession(CreateKioskSessionRequest createKioskSessionRequest)
        {
            // Only the KioskSessionId from the request body is passed on. If no session service
            // was injected, the call is skipped and the client still gets 200.
            _sessionService?.CreateKioskSession(createKioskSessionRequest.KioskSessionId);

            var response = new SessionResponse();

            return Ok(response);
        }

        [HttpPost("start")]
        public ActionResult<SessionResponse> StartUserInteraction(SessionType sessionType)
        {
            _sessionService?.StartUserInteraction(sessionType);

            var response = new SessionResponse();

            return Ok(response);
        }

        [HttpPost("end")]
        public ActionResult<SessionResponse> EndSession()
        {
            // End takes no arguments, so nothing in the request selects which session closes.
            _sessionService?.End();

            var response = new SessionResponse();

            return Ok(response);
        }

        #endregion
    }
}
