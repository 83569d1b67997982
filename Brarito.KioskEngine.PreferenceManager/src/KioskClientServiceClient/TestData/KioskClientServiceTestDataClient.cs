/*
 * Static wrappers that read or write one named property of a category in the service's test data.
 * Each one resolves the HTTP service, builds a request under the api/testdata prefix and returns
 * the typed response unchanged.
 */
using Brarito.Core;
using Brarito.Rental.Model;
using Brarito.Rental.Services.App;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Brarito.KioskEngine.PreferenceManager.KioskClientServiceClient.TestData
{
	public class KioskClientServiceTestDataClient : KioskClientServiceBaseClient
	{
		private static string _controllerPrefix = "api/testdata";

		public static async Task<APIResponse<ReadTestDataResponse>> ReadPropertyValue(string category, string propertyName)
		{
			var httpService = ServiceLocator.Instance.GetService<IHttpService>();
			var request = httpService.GenerateRequest(KioskClientServiceBaseUrl, _controllerPrefix + "/readpropertyvalue?category=" + category + "&propertyName=" + propertyName);
			var result = await httpService.SendRequestAsync<ReadTestDataResponse>(request);
			return result;
		}

		public static async Task<APIResponse<WriteTestDataResponse>> WritePropertyValue(string category, string propertyName, string propertyValue)
		{
			var httpService = ServiceLocator.Instance.GetService<IHttpService>();
			// The write is a POST with a null third argument. Category, property name and value
			// all travel in the query string, not in a body.
			var request = httpService.GenerateRequest(KioskClientServiceBaseUrl, _controllerPrefix + "/writepropertyvalue?category=" + category + "&propertyName=" + propertyName + "&propertyValue=" + propertyValue, null, HttpMethod.Post);
			var result = await httpService.SendRequestAsync<WriteTestDataResponse>(request);
			return result;
		}
	}
}
