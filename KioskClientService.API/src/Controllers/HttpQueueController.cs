/*
 * Exposes a queue of HTTP requests over REST: listing queued items, enqueuing one, and deleting
 * one by id. List and Enqueue go through the injected IHttpQueueService, while Delete builds a
 * request carrying only the id and hands it to the static HttpQueueInternals.Finalize. Each action
 * runs its call through Task.Run and always answers 200 OK with whatever that call returned.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using KioskClientService.API.Services.HttpQueue;
using KioskClientService.API.Extensions;
using KioskClientService.API.Services;
using KioskClientService.API.App;

namespace KioskClientService.API.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class HttpQueueController : ControllerBase
    {
        private readonly ILogger<HttpQueueController> _logger;
        private readonly IHttpQueueService _httpQueueInterface;

        public HttpQueueController(ILogger<HttpQueueController> logger, IHttpQueueService httpQueueInterface)
        {
            _logger = logger;
            _httpQueueInterface = httpQueueInterface;
        }

        [Route("List")]
        [HttpGet]
        public async Task<ActionResult<IEnumerable<HttpQueueServiceRequest>>> List()
        {
            _logger.LogInformation($"HttpQueueController.List called");
            // Task.Run moves the synchronous List call onto a thread-pool thread so the action has
            // something to await.
            var response = await Task.Run(() => _httpQueueInterface.List());
            return Ok(response);
        }           

        [Route("Enqueue")]
        [HttpPost]
        public async Task<ActionResult<bool>> Enqueue(HttpQueueServiceRequest request)
        {
            _logger.LogInformation($"HttpQueueController.Enqueue called");
            var response = await Task.Run(() => _httpQueueInterface.Enqueue(request));
            return Ok(response);
        }

        [Route("delete")]
        [HttpDelete]
        public async Task<ActionResult<bool>> Delete(Guid id)
        {
            _logger.LogInformation($"HttpQueueController.Delete called for queue item: '{id}'");
            // Only Id is set on this request; every other field keeps its default value.
            var request = new HttpQueueServiceRequest { Id = id };
            var response = await Task.Run(() => HttpQueueInternals.Finalize(request));
            return Ok(response);
        }
    }
}
