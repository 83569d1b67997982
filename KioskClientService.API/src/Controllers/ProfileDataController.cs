/*
 * Exposes the profile data operations of IProfileDataService: starting a product data update,
 * adding products by id, reading the current profile data instance and asking whether updates are
 * pending. Every action passes the service result to ToObjectResult, so the HTTP outcome comes
 * from that result rather than from checks here.
 */
using KioskClientService.API.Services.ProfileData;
using Microsoft.AspNetCore.Mvc;
using Serilog;
using System.Collections.Generic;
using System.Threading.Tasks;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace KioskClientService.API.Controllers
{
    [ApiController]
    [Route("api/profiledata")]
    public class ProfileDataController : Controller
    {
        private readonly IProfileDataService _profileDataService;

        public ProfileDataController(IProfileDataService profileDataService)
        {
            _profileDataService = profileDataService;
        }

        [HttpPost("triggerproductdataupdate")]
        [ProducesResponseType(typeof(TriggerProductDataUpdateResponse), 200)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> TriggerProductDataUpdate()
        {
            var response = await _profileDataService.TriggerProductDataUpdate();

            return response.ToObjectResult();
        }

        /// <summary>
        /// Under [ApiController] a list parameter binds from the request body, so the ids arrive as
        /// a JSON array of numbers.
        /// </summary>
        [HttpPost("product")]
        [ProducesResponseType(typeof(AddDataRecordResponse<Product>), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> AddProducts(List<long> productIds)
        {
            var response = await _profileDataService.AddProducts(productIds);

            return response.ToObjectResult();
        }

        /// <summary>
        /// refreshFromFiles is a simple type, so it binds from the query string and is false when
        /// the query omits it.
        /// </summary>
        [HttpGet("instance")]
        [ProducesResponseType(typeof(GetProfileDataInstanceResponse), 200)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> GetProfileDataInstance(bool refreshFromFiles)
        {
            var response = await _profileDataService.GetProfileDataInstance(refreshFromFiles);

            return response.ToObjectResult();
        }

        [HttpGet("instance/haspendingupdate")]
        [ProducesResponseType(typeof(GetProfileDataInstancePendingUpdateResponse), 200)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> GetProfileDataInstanceHasPendingUpdate()
        {
            // HasPendingUpdates is called synchronously, and its result is converted directly
            // without awaiting anything.
            var response = _profileDataService.HasPendingUpdates();

            return response.ToObjectResult();
        }
    }
}
