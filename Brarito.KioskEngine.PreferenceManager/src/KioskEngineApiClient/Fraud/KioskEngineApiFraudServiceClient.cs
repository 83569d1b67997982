/*
 * Requests the fraud service's info from the kiosk engine API with a GET to api/fraud/info. It
 * returns the response content, or null when there is no response, a non-success status or an
 * empty body.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Services.App;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Brarito.KioskEngine.PreferenceManager.KioskEngineApiClient.Fraud
{
    public class KioskEngineApiFraudServiceClient : KioskEngineApiBaseClient
    {
        /// <summary>
        /// Relative path that is joined to KioskEngineApiBaseUrl from the base client.
        /// </summary>
        private static string _apiPath = "api/fraud";

        public static async Task<FraudServiceInfo> GetFraudServiceInfoResponse()
        {
            FraudServiceInfo response = null;
            var apiService = ServiceLocator.Instance.GetService<IHttpService>();
            var request = apiService.GenerateRequest(apiUrl: KioskEngineApiBaseUrl,
                apiMethod: $"{_apiPath}/info",
                content: null,
                requestMethod: HttpMethod.Get,
                headers: null,
                idRequired: false);

            var fraudResponse = await apiService.SendRequestAsync<FraudServiceInfoResponse>(request);
            // If any of the three checks fails, the result stays null, so callers must handle
            // null.
            if (fraudResponse != null && fraudResponse.IsSuccessStatusCode && fraudResponse.Response != null)
            {
                response = fraudResponse.Response.Content;
            }
            return response;
        }
    }
}
