/*
 * Asks the kiosk engine API for configuration setting values that have changed, through one GET to
 * its configuration endpoint, using the HTTP service from the service locator and the base class's
 * URL.
 */
namespace Brarito.KioskEngine.PreferenceManager.KioskEngineApiClient.Configuration
{
  using Brarito.Core;
  using Brarito.Rental.Model.UpdateClientService.Configuration;
  using Brarito.Rental.Services.App;

  public class KioskEngineApiConfigurationClient : KioskEngineApiBaseClient
  {
    public static async System.Threading.Tasks.Task<APIResponse<GetConfigurationChangesResponse>> GetConfigurationChanges()
    {
      var httpService = ServiceLocator.Instance.GetService<IHttpService>();
      var message = httpService.GenerateRequest(KioskEngineApiBaseUrl, $"{_apiPath}/settingvalues/changes", null, System.Net.Http.HttpMethod.Get, null);
      return await httpService.SendRequestAsync<GetConfigurationChangesResponse>(message);
    }

    private static string _apiPath = "api/configuration";
  }
}
