/*
 * Exposes kiosk endpoints under api/kiosk: authenticating a kiosk and finding nearby kiosks.
 * Authentication is delegated to IAuthenticationService and returned as a plain ObjectResult,
 * while the nearby search goes to IKioskService and is turned into a result through
 * ToObjectResult.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using KioskClientService.API.Models.KioskModels;
using KioskClientService.API.Services.Authentication;
using KioskClientService.API.Services.Kiosk;
using KioskClientService.API.Services.ProxyApi;

namespace KioskClientService.API.Controllers
{
    [Route("api/kiosk")]
    [ApiController]
    public class KioskController : ControllerBase
    {
        private readonly ILogger<InstallerController> _logger;  
        private readonly IAuthenticationService _authenticationService;
        private readonly IKioskService _kioskService;

        public KioskController(ILogger<InstallerController> logger, IAuthenticationService authenticationService, IKioskService kioskService)
        {
            _logger = logger;
            _authenticationService = authenticationService;
            _kioskService = kioskService;   
        }

        #region Kiosk Controller Methods

        /// <summary>
        /// KioskAuthenticateRequest is a complex type, so ApiController binds it from the request
        /// body and rejects an invalid model with 400 before this action runs.
        /// </summary>
        [Route("authenticate")]
        [HttpPost]
        [ProducesResponseType(typeof(KioskAuthenticateResponse), StatusCodes.Status200OK)]
        public async Task<ActionResult<KioskAuthenticateResponse>> Authenticate(KioskAuthenticateRequest request)
        {
            _logger?.LogInfoWithSource($"KioskController.Authenticate called.");

            var response = await _authenticationService.Authenticate(request);

            return new ObjectResult(response);
        }
                
        /// <summary>
        /// The declared 400, 401 and 500 responses come from what ToObjectResult produces from the
        /// service response; the action itself sets no status.
        /// </summary>
        [Route("nearby")]
        [HttpPost]
        [ProducesResponseType(typeof(NearbyKiosksResponse), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult<NearbyKiosksResponse>> NearbyKiosks(NearbyKiosksRequest request)
        {
            var response = await _kioskService.GetNearbyKiosks(request);
            return response.ToObjectResult();
        }

        #endregion
    }
}
