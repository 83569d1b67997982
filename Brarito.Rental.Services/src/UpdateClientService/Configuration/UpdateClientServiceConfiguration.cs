/*
 * Asks the update client service for changes to configuration setting values with a GET request,
 * and reports only whether the call succeeded and its HTTP status. The URL joins the inherited
 * base URL to a fixed relative path, and the HTTP service comes from the service locator, so
 * IHttpService must be registered first.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.UpdateClientService.Configuration;
using Brarito.Rental.Services.App;
using System.Net.Http;
using System.Threading.Tasks;

namespace Brarito.Rental.Services.UpdateClientService.Configuration
{
    public class UpdateClientServiceConfiguration : BaseUpdateClientService, IUpdateClientServiceConfiguration
    {
        public const string _apiPath = "api/configuration";
        public async Task<GetConfigurationChangesResponse> GetConfigurationChanges()
        {

            LogHelper.Instance.Log("UpdateClientServiceConfiguration.GetConfigurationChanges");
            IHttpService httpService = ServiceLocator.Instance.GetService<IHttpService>();
            HttpRequestMessage httpRequestMessage = httpService.GenerateRequest(UpdateClientServiceBaseUrl, "api/configuration/settingvalues/changes", (object)null, HttpMethod.Get);

            // The response body is never read; only its status feeds the result.
            var response = await httpService.SendRequestAsync<HttpResponseMessage>(httpRequestMessage, new int?(20000), "GetConfigurationChanges");

            GetConfigurationChangesResponse configurationChangesResponse = new GetConfigurationChangesResponse();
            // A null response leaves StatusCode at its default and makes Success false, so callers
            // get a failed result rather than an exception.
            if (response != null)
                ((ApiServiceBaseResponse<IGetConfigurationChangesResponse>) configurationChangesResponse).StatusCode = response.StatusCode;
            ((ApiServiceBaseResponse<IGetConfigurationChangesResponse>) configurationChangesResponse).Success = response?.IsSuccessStatusCode ?? false;
            return configurationChangesResponse;
        }
    }
}
