/*
 * Asks the proxy API for the kiosks near a requesting kiosk and turns the result into a
 * NearbyKiosksResponse that carries the request's MessageId. It handles three outcomes: no
 * response, a success status, or a failure status. A missing response or an exception in the try
 * block becomes a 500 with an error message, so callers receive a status rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using KioskClientService.API.App;
using KioskClientService.API.Services.ProxyApi;
using Microsoft.Extensions.Logging;

namespace KioskClientService.API.Services.Kiosk
{
	internal class KioskService : IKioskService
	{
		private readonly ILogger<KioskService> _logger;
		private readonly IProxyApi _proxyApi;

		public KioskService(
			ILogger<KioskService> logger,
			IProxyApi proxyApi)
		{
			_logger = logger;
			_proxyApi = proxyApi;
		}

		public async Task<NearbyKiosksResponse> GetNearbyKiosks(NearbyKiosksRequest request)
		{
			var result = new NearbyKiosksResponse()
			{
				MessageId = request.MessageId
			};

			try
			{
				_logger.LogInfoWithSource($"calling nearby kiosks for kiosk: {request.KioskId}");

				var apiResponse = await _proxyApi.GetNearbyKiosks(request);

				// A null reply gets its own fixed message, because there is no status or error
				// list to copy from it.
				if (apiResponse == null)
				{
					var errorMessage = $"no response returned from nearby kiosks lookup";

					_logger.LogErrorWithSource(errorMessage);

					result.StatusCode = HttpStatusCode.InternalServerError;
					result.Error = errorMessage;
				}
				else if (apiResponse.IsSuccessStatusCode)
				{
					result.StatusCode = HttpStatusCode.OK;
					// The kiosks from the proxy are appended to the result's list rather than
					// replacing it.
					result.Kiosks.AddRange(apiResponse.Response.Kiosks);

					_logger.LogInfoWithSource($"found the following kiosks: " + result.Kiosks.ToJson());
				}
				else
				{
					_logger.LogInfoWithSource($"nearby kiosks failed with the following status code: {apiResponse.StatusCode}, error: {apiResponse.Errors.ToJson()}");

					// On a non-success status, the proxy response is copied onto the result by
					// CopyTo.
					apiResponse.CopyTo(result);
				}
			}
			catch (Exception e)
			{
				_logger.LogErrorWithSource(e, "Exception during get nearby kiosks");

				result.StatusCode = HttpStatusCode.InternalServerError;
				// The exception message is passed back to the caller as the error text.
				result.Error = e.Message;
			}

			return result;
		}

	}
}
