/*
 * Requests the list of subscription plans from the base address under the api/subscription prefix
 * and returns the typed API response as received.
 */
using Brarito.Core;
using Brarito.Rental.Services.App;
using Brarito.Rental.Services.KioskClientService.Subscriptions;
using System;
using System.Threading.Tasks;

namespace Brarito.KioskEngine.PreferenceManager.KioskClientServiceClient.Subscriptions
{
	public class KioskClientServiceSubscriptions : KioskClientServiceBaseClient
	{
		private static string _controllerPrefix = "api/subscription";

		public static async Task<APIResponse<GetSubscriptionPlanResponse>> GetSubscriptionPlans()
		{
			// The HTTP service is resolved from the service locator on every call.
			var httpService = ServiceLocator.Instance.GetService<IHttpService>();
			var request = httpService.GenerateRequest(KioskClientServiceBaseUrl, $"{_controllerPrefix}/plans");

			var response = await httpService.SendRequestAsync<GetSubscriptionPlanResponse>(request);
			return response;
		}
	}
}
