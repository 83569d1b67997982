/*
 * Answers read-only GET lookups for an installer app under api/installer: the ops market for a
 * kiosk, pending banners for a state, pending kiosks for a state and banner, and pending states.
 * Each action logs its own name, awaits the matching IInstallerService call and wraps the result
 * in an ObjectResult without setting a status code, so no response shaping happens in this
 * controller.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using KioskClientService.API.Models.InstallerModels;
using KioskClientService.API.Services.Installer;

namespace KioskClientService.API.Controllers
{
    [Route("api/installer")]
    [ApiController]
    public class InstallerController : ControllerBase
    {
        private readonly ILogger<InstallerController> _logger;
        private readonly IInstallerService _installerService;

        public InstallerController(ILogger<InstallerController> logger, IInstallerService installerService)
        {
            _logger = logger;
            _installerService = installerService;
        }

        #region Installer App Controller Methods

        /// <summary>
        /// kioskid binds from the query string; if it is omitted it stays 0 and the service is
        /// still called with that value.
        /// </summary>
        [Route("getopsmarket")]
        [HttpGet]
        [ProducesResponseType(typeof(OpsMarketResponse), StatusCodes.Status200OK)]
        public async Task<ActionResult<OpsMarketResponse>> GetOpsMarket(int kioskid)
        {
            // The null-conditional call skips logging when no logger was injected, and the same
            // pattern is used in every action here.
            _logger?.LogInfoWithSource($"InstallerController.GetOpsMarket called.");

            var response = await _installerService.GetOpsMarket(kioskid);

            return new ObjectResult(response);
        }

        [Route("getpendingbanners")]
        [HttpGet]
        [ProducesResponseType(typeof(PendingBannersResponse), StatusCodes.Status200OK)]
        public async Task<ActionResult<PendingBannersResponse>> GetPendingBanners(int stateid)
        {
            _logger?.LogInfoWithSource($"InstallerController.GetPendingBanners called.");

            var response = await _installerService.GetPendingBanners(stateid);

            return new ObjectResult(response);
        }

        /// <summary>
        /// stateid is Int16 here but int in GetPendingBanners; a query value outside -32768 to
        /// 32767, such as 40000, fails binding and ApiController answers 400 before the action
        /// runs.
        /// </summary>
        [Route("getpendingkiosks")]
        [HttpGet]
        [ProducesResponseType(typeof(PendingKiosksResponse), StatusCodes.Status200OK)]
        public async Task<ActionResult<PendingKiosksResponse>> GetPendingKiosks(Int16 stateid, int bannerId)
        {
            _logger?.LogInfoWithSource($"InstallerController.GetPendingKiosks called.");
            var response = await _installerService.GetPendingKiosks(stateid, bannerId);
            return new ObjectResult(response);
        }
                     
        [Route("getpendingstates")]
        [HttpGet]
        [ProducesResponseType(typeof(PendingStatesResponse), StatusCodes.Status200OK)]
        public async Task<ActionResult<PendingStatesResponse>> GetPendingStates()
        {
            _logger?.LogInfoWithSource($"InstallerController.GetPendingStates called.");
            var response = await _installerService.GetPendingStates();
            return new ObjectResult(response);
        }

        #endregion
    }
}
