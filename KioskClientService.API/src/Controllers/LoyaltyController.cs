/*
 * Exposes three POST endpoints under api/loyalty that validate kiosk payloads, forward them to the
 * loyalty service and turn its replies into HTTP results. The two estimate actions share one
 * shape: each builds a ClientLoyaltyResponse keyed by the payload's message and kiosk ids and
 * copies the upstream status code. It then either fills the response from the server reply or sets
 * a prefixed error code, EA for accrual and ER for redemption. The account update action returns
 * the service's own response object. For replayed payloads it re-stamps the message id and passes
 * the request and the HTTP queue to the response's replay check.
 */
using System;
using System.Threading.Tasks;
using KioskClientService.API.Services.HttpQueue;
using KioskClientService.API.Services.Loyalty;
using KioskClientService.API.Services.ProxyApi;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace KioskClientService.API.Controllers
{
    [Route("api/loyalty")]
    [ApiController]
    public class LoyaltyController : ControllerBase
    {
        private readonly ILogger<LoyaltyController> _logger;
        private readonly ILoyaltyService _service;
        /// <summary>
        /// This queue is used only by replay handling in UpdateAccount; the estimate actions do not
        /// touch it.
        /// </summary>
        private readonly IHttpQueueService _queue;

        public LoyaltyController(ILogger<LoyaltyController> logger, ILoyaltyService service, IHttpQueueService httpQueueService)
        {
            _logger = logger;
            _service = service;
            _queue = httpQueueService;
        }


        [Route("estimateaccrual")]
        [HttpPost()]
        [ProducesResponseType(200, Type = typeof(ClientLoyaltyResponse))]
        [ProducesResponseType(400, Type = typeof(BadRequestObjectResult))]
        [ProducesResponseType(500, Type = typeof(ClientLoyaltyResponse))]
        public async Task<ActionResult<ClientLoyaltyResponse>> EstimateAccrual(CartPayload payload)
        {
            // The response is built before validation, so the message and kiosk ids are echoed
            // back on every outcome except the 400.
            var result = new ClientLoyaltyResponse(payload.MessageId, payload.KioskId);
            _logger.LogInfoWithSource("EstimateAccrual called.");
            if (ModelState.IsValid)
            {
                var serverResponse = await _service.EstimateAccrualAsync(payload);
                // The status is copied before branching, so every path below starts from the
                // upstream status, including the success-with-no-content case.
                result.StatusCode = serverResponse.StatusCode;
                if (serverResponse.IsSuccessStatusCode)
                {
                    if (serverResponse.Response == null)
                    {
                        // A success status with no body is treated as an error instead of being
                        // returned as an empty estimate.
                        result.SetError("(EA000)", "Estimate accrual returned success with no content");
                    }
                    else
                    {
                        result.FromServerResponse(serverResponse.Response);

                    }

                } else if (serverResponse.Response != null && serverResponse.Response.Error != null)
                {
                    // Only the two exact error strings get specific codes. For example, "Account
                    // not found" yields (EA001), while any other text, including the same words in
                    // different casing, falls to (EA003).
                    var code =
                        serverResponse.Response.Error switch
                        {
                            "Account not found" => "(EA001)",
                            "Loyalty error" => "(EA002)",
                            _ => "(EA003)"
                        };
                    result.SetError(code, serverResponse.Response.Error);
                }
                else
                {
                    // This branch is reached when the call failed and no error text came back. For
                    // example, status 503 with a null Response gives the message "Estimate call
                    // returned status code: 503, error: ", because a null interpolates as empty.
                    result.SetError("(EA003)",
                        $"Estimate call returned status code: {serverResponse.StatusCode}, error: {serverResponse.Response?.Error}");
                }
            }
            else
            {
                return BadRequest(ModelState);
            }

            return result.ToObjectResult();
        }

        [Route("estimateredemption")]
        [HttpPost()]
        [ProducesResponseType(200, Type = typeof(ClientLoyaltyResponse))]
        [ProducesResponseType(400, Type = typeof(BadRequestObjectResult))]
        [ProducesResponseType(500, Type = typeof(ClientLoyaltyResponse))]
        public async Task<ActionResult<ClientLoyaltyResponse>> EstimateRedemption(CartPayload payload)
        {
            var result = new ClientLoyaltyResponse(payload.MessageId, payload.KioskId);
            _logger.LogInfoWithSource("EstimateRedemption called.");
            if (ModelState.IsValid)
            {
                var serverResponse = await _service.EstimateRedemptionAsync(payload);
                result.StatusCode = serverResponse.StatusCode;
                if (serverResponse.IsSuccessStatusCode)
                {
                    if (serverResponse.Response == null)
                    {
                        result.SetError("(ER000)", "Estimate redemption returned success with no content");
                    }
                    else
                    {
                        result.FromServerResponse(serverResponse.Response);

                    }

                }
                else if (serverResponse.Response != null && serverResponse.Response.Error != null)
                {
                    // This uses the same mapping as accrual but with the ER prefix, so the two
                    // switches must list the same error strings to stay consistent.
                    var code =
                        serverResponse.Response.Error switch
                        {
                            "Account not found" => "(ER001)",
                            "Loyalty error" => "(ER002)",
                            _ => "(ER003)",
                        };
                    result.SetError(code, serverResponse.Response.Error);
                }
                else
                {
                    result.SetError("(ER003)",
                        $"Estimate call returned status code: {serverResponse.StatusCode}, error: {serverResponse.Response?.Error}");
                }
            }
            else
            {
                return BadRequest(ModelState);
            }

            return result.ToObjectResult();
        }


        [Route("updateaccount")]
        [HttpPost()]
        [ProducesResponseType(200, Type = typeof(UpdateAccountResponse))]
        [ProducesResponseType(400, Type = typeof(BadRequestObjectResult))]
        [ProducesResponseType(500, Type = typeof(UpdateAccountResponse))]
        public async Task<ActionResult<UpdateAccountResponse>> UpdateAccount(UpdateAccountPayload payload)
        {
            if (ModelState.IsValid)
            {
                var result = await _service.UpdateAccountAsync(payload);
                // Only replayed payloads get the request's message id written onto the result
                // before the replay check; all other payloads return the service response
                // unchanged.
                if (payload.Replay)
                {
                    result.MessageId = payload.MessageId;
                    result.CheckAndReplay(_logger, payload.MessageId, ControllerContext.HttpContext.Request, _queue);
                }
                return result.ToObjectResult();
            }
            return BadRequest(ModelState);
        }


    }
}
