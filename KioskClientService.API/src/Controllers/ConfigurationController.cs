/*
 * Serves the kiosk configuration over two GET endpoints: one wraps the injected configuration
 * object in a KioskConfigurationResponse, the other returns whatever the session service reports
 * as the configuration of the current kiosk session. Both results go through ToObjectResult to
 * become the HTTP reply.
 */
using KioskClientService.API.Services.Configuration;
using KioskClientService.API.Services.Session;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System.Net;
using System.Threading.Tasks;

namespace KioskClientService.API.Controllers
{
    [Route("api/configuration")]
    [ApiController]
    public class ConfigurationController : ControllerBase
    {
        private readonly IKioskConfiguration _kioskConfiguration;
        private readonly ISessionService _sessionService;

        /// <summary>
        /// The injected snapshot object is stored through the IKioskConfiguration interface, so its
        /// type must be assignable to IKioskConfiguration.
        /// </summary>
        public ConfigurationController(IOptionsSnapshotKioskConfiguration kioskConfiguration, ISessionService sessionService)
        {
            _kioskConfiguration = kioskConfiguration;
            _sessionService = sessionService;
        }

        [HttpGet("current")]
        [ProducesResponseType(typeof(KioskConfigurationResponse), (int)HttpStatusCode.OK)]
        [ProducesResponseType((int)HttpStatusCode.InternalServerError)]
        public async Task<ActionResult<IKioskConfiguration>> GetCurrentKioskConfiguration()
        {
            KioskConfigurationResponse response = null;
            // Task.Run only builds the wrapper on a thread-pool thread, which gives the action
            // something to await.
            await Task.Run(() => { response = new KioskConfigurationResponse() { KioskConfiguration = _kioskConfiguration }; });
            return response.ToObjectResult();
        }

        [HttpGet("kiosksession")]
        [ProducesResponseType(typeof(KioskConfigurationResponse), (int)HttpStatusCode.OK)]
        [ProducesResponseType(typeof(KioskConfigurationResponse), (int)HttpStatusCode.NotFound)]
        [ProducesResponseType((int)HttpStatusCode.InternalServerError)]
        public ActionResult<IKioskConfiguration> GetKioskSessionKioskConfiguration()
        {
            // Unlike the current endpoint, this one is synchronous and does no wrapping of its
            // own; the session service's response is converted as is.
            var response = _sessionService.GetCurrentKioskSessionConfiguration();
            return response.ToObjectResult();
        }
    }
}
