using KioskClientService.API.App;
using KioskClientService.API.Services.Campaigns;
using KioskClientService.API.Services.Configuration;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Net;
using System.Threading.Tasks;

namespace KioskClientService.API.Controllers
{
    /// <summary>
    /// Serves start-screen and in-cart promotions and lets the screen software reload them;
    /// responses go through ToObjectResult so the status comes from the service result.
    /// </summary>
    [Route("api/campaign")]
    [ApiController]
    public class CampaignController : ControllerBase
    {
        #region Private Variable Declarations

        private readonly ICampaignService _campaignService;
        private readonly ILogger<CampaignController> _logger;

        #endregion Private Variable Declarations

        #region Constructor

        public CampaignController(ILogger<CampaignController> logger, ICampaignService cs)
        {
            _campaignService = cs;
            _logger = logger;
        }

        #endregion Constructor

        /// <summary>
        /// Gets the start screen campaign for the kiosk store.
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("startscreen")]
        [ProducesResponseType(typeof(GetStartScreenResponse), (int)HttpStatusCode.OK)]
        [ProducesResponseType(typeof(ApiBaseResponse), (int)HttpStatusCode.BadRequest)]
        [ProducesResponseType(typeof(ApiBaseResponse), (int)HttpStatusCode.NotFound)]
        [ProducesResponseType(typeof(ApiBaseResponse), (int)HttpStatusCode.InternalServerError)]
        public async Task<ActionResult<GetStartScreenResponse>> GetStartScreen()
        {
            var response = await _campaignService.GetStartScreen();
            // ToObjectResult picks the HTTP status from the response, which is why OK, 400, 404
            // and 500 are all declared above.
            return response.ToObjectResult();
        }

        /// <summary>
        /// Gets the in-store campaign content for the kiosk, configured for the specific state of the kiosk.
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("incart")]
        [ProducesResponseType(typeof(GetInCartResponse), (int)HttpStatusCode.OK)]
        [ProducesResponseType(typeof(ApiBaseResponse), (int)HttpStatusCode.NotFound)]
        [ProducesResponseType(typeof(ApiBaseResponse), (int)HttpStatusCode.InternalServerError)]

        public async Task<ActionResult<GetInCartResponse>> GetInCart()
        {   
            // Unlike the start screen, no 400 is declared here, since the action takes no input to
            // validate.
            var response = await _campaignService.GetInCart();
            return response.ToObjectResult();
        }

        /// <summary>
        /// Clears the cache and pre-loads the campaign service with the start screen and in-cart.
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("refresh")]
        [ProducesResponseType(typeof(ApiBaseResponse), (int)HttpStatusCode.OK)]
        public async Task<ActionResult<ApiBaseResponse>> Refresh()
        {
            // Refresh always reloads, while RefreshIfNeeded leaves the decision to the service;
            // both return only the base response.
            ApiBaseResponse response = await _campaignService.Refresh();
            return response.ToObjectResult();
        }

        /// <summary>
        /// Clears the cache and pre-loads the campaign service with the start screen and in-cart, if needed.
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("refreshifneeded")]
        [ProducesResponseType(typeof(ApiBaseResponse), (int)HttpStatusCode.OK)]
        public async Task<ActionResult<ApiBaseResponse>> RefreshAllIfNeeded()
        {
            ApiBaseResponse response = await _campaignService.RefreshIfNeeded();
            return response.ToObjectResult();
        }
    }
}
