/*
 * Handles dual-kiosk coordination calls: a refresh for a given dual kiosk, an update of its title
 * list and an in-stock lookup for titles. Each action checks model state, awaits the dual service
 * with fields taken from the payload and converts the result with ToObjectResult. When validation
 * fails, it logs the model state values and returns 400 with the ModelState instead.
 */
using KioskClientService.API.Services.Dual;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System.Net;
using System.Threading.Tasks;

namespace KioskClientService.API.Controllers
{
    [Route("api/dual")]
    [ApiController]
    public class DualController : ControllerBase
    {
        private readonly ILogger<DualController> _logger;
        private readonly IDualService _service;

        public DualController(ILogger<DualController> logger, IDualService service)
        {
            _logger = logger;
            _service = service;
        }

        [HttpPost]
        [Route("refresh")]
        [ProducesResponseType(typeof(RefreshResponse), (int)HttpStatusCode.OK)]
        [ProducesResponseType(typeof(BadRequestObjectResult), (int)HttpStatusCode.BadRequest)]
        [ProducesResponseType(typeof(RefreshResponse), (int)HttpStatusCode.InternalServerError)]
        public async Task<ActionResult<RefreshResponse>> Refresh([FromBody] RefreshPayload payload)
        {
            // Only Refresh logs its entry, and it does so before validation, so invalid requests
            // are logged here too.
            _logger.LogInfoWithSource("refresh called");

            // With [ApiController] an invalid model normally gets an automatic 400 before the
            // action runs, so the fallback below is reached only when that automatic response is
            // suppressed.
            if (ModelState.IsValid)
            {
                RefreshResponse response = await _service.Refresh(payload.DualKioskId);
                return response.ToObjectResult();
            }

            _logger.LogErrorWithSource($"bad request to refresh, errors: {string.Join(',', ModelState.Values)}");
            return BadRequest(ModelState);
        }
        
        [HttpPost]
        [Route("updatetitles")]
        [ProducesResponseType(typeof(UpdateTitlesResponse), (int)HttpStatusCode.OK)]
        [ProducesResponseType(typeof(UpdateTitlesResponse), (int)HttpStatusCode.InternalServerError)]
        public async Task<ActionResult<UpdateTitlesResponse>> UpdateTitles([FromBody] UpdateTitlesPayload payload)
        {
            if (ModelState.IsValid)
            {
                // Both the kiosk id and the title ids come from the same payload; the service
                // receives them as separate arguments.
                UpdateTitlesResponse response = await _service.UpdateTitles(payload.DualKioskId, payload.TitleIds);
                return response.ToObjectResult();
            }

            _logger.LogErrorWithSource($"bad request to update titles, errors: {string.Join(',', ModelState.Values)}");
            return BadRequest(ModelState);
        }
        
        [HttpPost]
        [Route("instockinother")]
        [ProducesResponseType(typeof(InStockInOtherResponse), (int)HttpStatusCode.OK)]
        [ProducesResponseType(typeof(BadRequestObjectResult), (int)HttpStatusCode.BadRequest)]
        [ProducesResponseType(typeof(InStockInOtherResponse), (int)HttpStatusCode.InternalServerError)]
        public async Task<ActionResult<InStockInOtherResponse>> InStockInOther([FromBody] InStockInOtherPayload payload)
        {
            if (ModelState.IsValid)
            {
                // Unlike the other two actions, no dual kiosk id is passed; only the title ids go
                // to the service.
                InStockInOtherResponse response = await _service.InStockInOther(payload.TitleIds);
                return response.ToObjectResult();
            }

            _logger.LogErrorWithSource($"bad request to in stock in other, errors: {string.Join(',', ModelState.Values)}");
            return BadRequest(ModelState);
        }
    }
}
