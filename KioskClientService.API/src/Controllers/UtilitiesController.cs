/*
 * Serves a GET endpoint at api/utilities/getqrcode that logs the value to encode, asks
 * IQRCodeUtilitiesService for a QR code response, and returns it with 200 OK.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using KioskClientService.API.Services.Utilities;

using System.Threading.Tasks;



namespace KioskClientService.API.Controllers
{
    [Route("api/utilities")]
    [ApiController]
    public class UtilitiesController
    {
        private readonly ILogger<UtilitiesController> _logger;
        private readonly IQRCodeUtilitiesService _qrCodeUtilitiesService;

        public UtilitiesController(
            ILogger<UtilitiesController> logger,
            IQRCodeUtilitiesService qrCodeUtilitiesService
            )
        {
            _logger = logger;
            _qrCodeUtilitiesService = qrCodeUtilitiesService;
        }

        [HttpGet]
        [Route("getqrcode")]
        public async Task<ActionResult<GetQRCodeResponse>> GetQRCodeAsync(string valueToEncode)
        {
            // The raw value is logged before it is encoded.
            _logger?.LogInformation($"UtilitiesController.GetQRCodeAsync: {valueToEncode}");
            var response = await _qrCodeUtilitiesService?.GetQRCodeResponseAsync(valueToEncode);
            // Always 200, whatever the service response contains.
            return new OkObjectResult(response);
        }
    }
}
