/*
 * Serves planogram data under api/planogram by passing each request to the planogram service and
 * turning its results into HTTP responses. The read endpoints return 404 with no body when nothing
 * is found. The write and sync endpoints return the service's response object through its own
 * ToObjectResult conversion. Logging is optional, because every call goes through a
 * null-conditional on the logger.
 */
using KioskClientService.API.Services.Planograms;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace KioskClientService.API.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class PlanogramController : ControllerBase
    {
        private readonly IPlanogramService _planogramService;
        private readonly ILogger<PlanogramController> _logger;

        public PlanogramController(IPlanogramService planogramService, ILogger<PlanogramController> logger)
        {
            _planogramService = planogramService;
            _logger = logger;
        }

        [HttpGet]
        [ProducesResponseType(200, Type = typeof(List<Planogram>))]
        [ProducesResponseType(404, Type = typeof(List<Planogram>))]
        public ActionResult<List<Planogram>> GetActivePlanograms()
        {
            _logger?.LogInfoWithSource("GetActivePlanograms called.");
            // The "*" argument is passed through as given. A null list and an empty list both
            // produce 404 rather than 200 with an empty array.
            var selected = _planogramService.GetActivePlanograms("*");
            if (selected == null || selected.Count == 0)
            {
                return new NotFoundObjectResult(null);
            }
            return new OkObjectResult(selected);
        }


        [HttpGet("selected")]
        [ProducesResponseType(200, Type = typeof(Planogram))]
        [ProducesResponseType(404, Type = typeof(Planogram))]
        public async Task<ActionResult<Planogram>> GetSelectedPlanogram()
        {
            _logger?.LogInfoWithSource("GetSelected Planogram called");

            var selected = await _planogramService.GetSelectedPlanogram();
            if (selected == null)
            {
                return new NotFoundObjectResult(null);
            }
            return new OkObjectResult(selected);
        }

        /// <summary>
        /// planogramName is a simple type, so with ApiController it binds from the query string,
        /// not the body, and a missing value reaches the service as null.
        /// </summary>
        [HttpPost("selected")]
        [ProducesResponseType(200, Type = typeof(SavePlanogramInfoResponse))]
        [ProducesResponseType(400, Type = typeof(SavePlanogramInfoResponse))]
        [ProducesResponseType(500, Type = typeof(SavePlanogramInfoResponse))]
        public async Task<ActionResult<SavePlanogramInfoResponse>> SetSelectedPlanogram(string planogramName)
        {
            _logger?.LogInfoWithSource("SetSelected Planogram called");

            var response = await _planogramService.SaveSelectedPlanogram(planogramName);

            return response.ToObjectResult();
        }

        /// <summary>
        /// forceOverwrite also binds from the query string and defaults to false when omitted.
        /// </summary>
        [HttpPost("sync")]
        [ProducesResponseType(200, Type = typeof(SyncPlanogramsResponse))]
        [ProducesResponseType(500, Type = typeof(SyncPlanogramsResponse))]

        public async Task<ActionResult<SyncPlanogramsResponse>> SyncPlanograms(bool forceOverwrite = false)
        {
            _logger?.LogInfoWithSource("Sync Planograms called");
            var response = await _planogramService.SyncPlanograms(forceOverwrite);
            return response.ToObjectResult();
        }

        [HttpPost("syncifneeded")]
        [ProducesResponseType(200, Type = typeof(SyncPlanogramsResponse))]

        public async Task<ActionResult<SyncPlanogramsResponse>> SyncIfNeeded()
        {
            _logger?.LogInfoWithSource("Sync if needed called");
            // The refresh result is not inspected: the endpoint answers 200 with no body whenever
            // the call completes without throwing.
            await _planogramService.RefreshIfNeeded();
            return Ok();
        }
    }
}
