/*
 * Fetches the kiosk's product id list from the kiosk engine API with a GET request, handing
 * transport to the injected HTTP service and using the inherited KioskEngineApiBaseUrl as host.
 */
using System;
using System.Threading.Tasks;
using KioskClientService.API.App;
using Microsoft.Extensions.Logging;

namespace KioskClientService.API.Services.KioskEngineApi
{
	public class KioskEngineApiProfileDataClient : KioskEngineApiBaseClient, IKioskEngineApiProfileDataClient
	{
		/// <summary>
		/// Route prefix for this client; the method appends "/kioskproductids", giving
		/// "api/profiledata/kioskproductids".
		/// </summary>
		private static string _apiPath = "api/profiledata";

		private readonly IHttpService _httpService;
		private ILogger<KioskEngineApiProfileDataClient> _logger;

		public KioskEngineApiProfileDataClient(
			ILogger<KioskEngineApiProfileDataClient> logger,
			IHttpService httpService)
		{
			_httpService = httpService;
			_logger = logger;
		}

		/// <summary>
		/// Never throws: any exception is logged and turned into a null result, so callers must
		/// check for null.
		/// </summary>
		public async Task<APIResponse<GetKioskProductIdsResponse>> GetKioskProductIds()
		{
			try
			{
				return await _httpService.SendRequest<GetKioskProductIdsResponse>(KioskEngineApiBaseUrl, $"{_apiPath}/kioskproductids", null, System.Net.Http.HttpMethod.Get);
			}
			catch (Exception ex)
			{
				// The exception is logged with its details before being swallowed, so logs are the
				// only place the failure shows.
				_logger.LogErrorWithSource(ex, "Exception while getting kiosk product ids");
				return null;
			}
		}
	}
}
