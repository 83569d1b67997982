/*
 * Exposes the welcome screen assets service over HTTP. A GET returns the active assets, and POST
 * actions under syncassets, refreshifneeded and deletecache start a sync, a conditional refresh,
 * or removal of the cached info and files. Each async action awaits one service call and converts
 * its response with ToObjectResult, so the status code comes from the service result rather than
 * from the controller. DeleteCache is synchronous and answers 200 without inspecting any outcome.
 */
using KioskClientService.API.Services.WelcomeScreen;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace KioskClientService.API.Controllers
{
    /// <summary>
    /// The [controller] token resolves to the class name without its Controller suffix, giving the
    /// base path api/WelcomeScreenAssets.
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    public class WelcomeScreenAssetsController : ControllerBase
    {
        private readonly IWelcomeScreenAssetsService _welcomeScreenAssetsService;
        private readonly ILogger<WelcomeScreenAssetsController> _logger;

        public WelcomeScreenAssetsController(IWelcomeScreenAssetsService welcomeScreenAssetsService, ILogger<WelcomeScreenAssetsController> logger)
        {
            _welcomeScreenAssetsService = welcomeScreenAssetsService;
            _logger = logger;
        }

        /// <summary>
        /// Returns the welcome screen assets information.
        /// </summary>
        [HttpGet]
        [ProducesResponseType(typeof(List<GetWelcomeScreenAssetsResponse>), 200)]
        [ProducesResponseType(typeof(List<GetWelcomeScreenAssetsResponse>), 404)]
        public async Task<ActionResult<GetWelcomeScreenAssetsResponse>> GetActiveWelcomeScreenAssets()
        {
            var response = await _welcomeScreenAssetsService.GetActiveAssets();
            // The declared 200 and 404 outcomes are produced by ToObjectResult from the service
            // response, not chosen here.
            return response.ToObjectResult();
        }


        /// <summary>
        /// Synchronizes the welcome screen assets information.
        /// </summary>
        [Route("syncassets")]
        [HttpPost]
        [ProducesResponseType(typeof(SyncWelcomeScreenAssetsResponse), 200)]
        [ProducesResponseType(typeof(SyncWelcomeScreenAssetsResponse), 500)]
        public async Task<ActionResult<SyncWelcomeScreenAssetsResponse>> SyncAssets()
        {
            var response = await _welcomeScreenAssetsService.SyncAssets();
            return response.ToObjectResult();
        }


        /// <summary>
        /// Check if there is a newer sync item and refresh if needed.
        /// </summary>
        [Route("refreshifneeded")]
        [HttpPost]
        [ProducesResponseType(typeof(SyncWelcomeScreenAssetsResponse), 200)]
        public async Task<ActionResult<SyncWelcomeScreenAssetsResponse>> RefreshIfNeeded()
        {
            var response = await _welcomeScreenAssetsService.RefreshIfNeeded();
            return response.ToObjectResult();
        }


        /// <summary>
        /// Deletes the welcome screen assets info and files.
        /// </summary>
        [Route("deletecache")]
        [HttpPost]
        [ProducesResponseType(200)]
        public ActionResult DeleteCache()
        {
            // An exception from DeleteCache propagates out of the action; otherwise the reply is
            // always 200.
            _welcomeScreenAssetsService.DeleteCache();
            return Ok();
        }
    }
}
