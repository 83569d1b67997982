/*
 * Validates a promotion code by passing the bound payload to IPromotionService. The service's
 * response body is returned with the status code the service reports, and an error body is
 * substituted when no body comes back.
 */
using System.Threading.Tasks;
using KioskClientService.API.Services.Promotion;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace KioskClientService.API.Controllers
{
    [ApiController]
    [Route("api/promotion")]
    public class PromotionController : ControllerBase
    {
        private readonly ILogger<PromotionController> _logger;
        private readonly IPromotionService _promotionService;

        public PromotionController(ILogger<PromotionController> logger, IPromotionService promotionService)
        {
            _logger = logger;
            _promotionService = promotionService;
        }

        [Route("promocodevalidation")]
        [HttpPost()]
        [ProducesResponseType(typeof(PromotionCodeValidationResponse), 200)]
        [ProducesResponseType(typeof(PromotionCodeValidationResponse), 400)]
        [ProducesResponseType(typeof(PromotionCodeValidationResponse), 422)]
        [ProducesResponseType(typeof(PromotionCodeValidationResponse), 500)]
        public async  Task<ActionResult<PromotionCodeValidationResponse>> PromoCodeValidation(
            PromotionCodeValidationPayload payload)
        {
            _logger.LogInfoWithSource("PromoCodeValidation called.");


            // An invalid payload skips the service call entirely and returns 400 carrying the
            // model state errors.
            if (ModelState.IsValid)
            {
                PromotionCodeValidationResponse validationResponse;
                var result = await _promotionService.ValidatePromotionCode(payload);

                // A null result and a result without a body are handled alike: both produce a
                // response whose Error is a fixed code.
                if (result == null ||
                    result.Response == null)
                {
                    _logger.LogErrorWithSource("Null response returned from api call!");

                    validationResponse = new PromotionCodeValidationResponse
                    {
                        Error = "(U001)"
                    };
                }
                else
                {
                    validationResponse = result.Response;
                }

                // Status is 500 only when there is no result at all; otherwise the result's own
                // status code is used, even when its body was replaced above. For example, a
                // result with status 422 and a body returns that body with 422.
                var response = new ObjectResult(validationResponse)
                {
                    StatusCode = result == null ? 500 : (int) result.StatusCode
                };

                return response;
            }

            return BadRequest(ModelState);

        }
    }
}
