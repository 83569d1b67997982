/*
 * Serves inventory endpoints: reading current merchandizing orders, updating merchandizing
 * statuses, syncing a kiosk's disc snapshot, recording disc actions and disc fraud, and counting
 * titles per kiosk. Every action delegates to IInventoryService and, except for the orders list,
 * turns the service response into a result through ToObjectResult. The status update, disc action
 * and disc fraud paths then pass the response, a message id, the live HTTP request and the queue
 * service to CheckAndReplay, which is the only use of IHttpQueueService in this controller. Sync,
 * DiscAction and DiscFraud copy the request's message id onto the response before returning it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using KioskClientService.API.Services.HttpQueue;
using KioskClientService.API.Extensions;
using KioskClientService.API.Services;
using KioskClientService.API.Services.Inventory;
using KioskClientService.API.Services.ProxyApi;
using KioskClientService.API.App;

namespace KioskClientService.API.Controllers
{
    using Models = KioskClientService.API.Services.Inventory.Models;

    [Route("api/inventory")]
    [ApiController]
    public class InventoryController : ControllerBase
    {
        private readonly ILogger<InventoryController> _logger;
        private readonly IInventoryService _inventoryService;
        private readonly IHttpQueueService _httpQueueService;

        public InventoryController(ILogger<InventoryController> logger, IInventoryService inventoryService, IHttpQueueService httpQueueService)
        {
            _logger = logger;
            _inventoryService = inventoryService;
            _httpQueueService = httpQueueService;
        }
               
        /// <summary>
        /// Returns the service result with 200 OK directly, without logging and without
        /// ToObjectResult.
        /// </summary>
        [Route("MerchandizingOrders")]
        [HttpGet]
        public async Task<ActionResult<GetMerchandizingOrdersResponse>> GetCurrentMerchandizingOrders()
        {
            var response = await _inventoryService.GetAllCurrentMerchandizingOrders();
            return Ok(response);
        }

        [Route("UpdateMerchandizingStatus")]
        [HttpPost]
        public async Task<ActionResult<UpdateMerchandizingStatusResponse>> UpdateMerchandizingStatus([FromBody] List<MerchandStatusUpdate> updates)
        {
            _logger?.LogInfoWithSource($"UpdateMerchandizingStatus called for {updates?.Count ?? 0} barcodes.");

            // The whole list goes to the service in one call, and the response is logged before
            // any replay check.
            var response = await _inventoryService.UpdateMerchandizingStatus(updates);

            _logger.LogInfoWithSource($"response: {response}");

            // note: all the updates have the same message id, so just grab the first 1
            if(updates.Any())
                response.CheckAndReplay(_logger, updates.First().MessageId.Value, ControllerContext.HttpContext.Request, _httpQueueService);

            return response.ToObjectResult();
        }

        [Route("sync")]
        [HttpPost]
        [ProducesResponseType(typeof(Models.InventoryResponse), StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(Models.InventoryResponse), StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(typeof(Models.InventoryResponse), StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult<Models.InventoryResponse>> Sync([FromBody] Models.InventorySnapshotRequest request)
        {
            _logger?.LogInfoWithSource($"Sync called for Kiosk: {request.KioskId}, number of discs: {request.Discs.Count}, message id: {request.MessageId}");

            var response = await _inventoryService.Sync(request);
            // The response echoes the request's message id; Sync then returns without any replay
            // check.
            response.MessageId = request.MessageId;

            return response.ToObjectResult();
        }

        [Route("discaction")]
        [HttpPost]
        [ProducesResponseType(typeof(Models.InventoryResponse), StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(Models.InventoryResponse), StatusCodes.Status400BadRequest)]
        [ProducesResponseType(typeof(Models.InventoryResponse), StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(typeof(Models.InventoryResponse), StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult<Models.InventoryResponse>> DiscAction([FromBody] Models.DiscActionRequest request)
        {
            _logger?.LogInfoWithSource($"DiscAction called for kiosk: {request.KioskId}, user: {request.UserName}, jobname: {request.JobName}, action date: {request.ActionDate}, message id: {request.MessageId}");

            var response = await _inventoryService.DiscAction(request);
            response.MessageId = request.MessageId;

            // Runs after MessageId is set and before conversion, so CheckAndReplay receives the
            // response as it will be returned for this request.
            response.CheckAndReplay(_logger, request.MessageId, ControllerContext.HttpContext.Request, _httpQueueService);

            return response.ToObjectResult();
        }

        [Route("discfraud")]
        [HttpPost]
        [ProducesResponseType(typeof(Models.InventoryResponse), StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(Models.InventoryResponse), StatusCodes.Status400BadRequest)]
        [ProducesResponseType(typeof(Models.InventoryResponse), StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(typeof(Models.InventoryResponse), StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult<Models.InventoryResponse>> DiscFraud([FromBody] Models.DiscFraudRequest request)
        {
            // Properties is serialized to JSON inside the log line.
            _logger?.LogInfoWithSource($"DiscFraud called for message id: {request.MessageId}, kiosk: {request.KioskId}, barcode: {request.Barcode}, transaction date: {request.TransactionDate}, properties: {request.Properties.ToJson()}");

            // Same order as DiscAction: service call, message id copy, replay check, then
            // conversion to a result.
            var response = await _inventoryService.DiscFraud(request);
            response.MessageId = request.MessageId;

            response.CheckAndReplay(_logger, request.MessageId, ControllerContext.HttpContext.Request, _httpQueueService);

            return response.ToObjectResult();
        }

        [Route("kiosktitlescount")]
        [HttpPost]
        [ProducesResponseType(typeof(Models.KioskTitlesCountResponse), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<ActionResult<Models.KioskTitlesCountResponse>> KioskTitlesCount([FromBody] Models.KiosksAndTitlesPayload payload)
        {
            // Unlike the other POST actions, no logging or message-id handling happens here.
            var response = await _inventoryService.KioskTitlesCount(payload);
            return response.ToObjectResult();
        }
    }
}
