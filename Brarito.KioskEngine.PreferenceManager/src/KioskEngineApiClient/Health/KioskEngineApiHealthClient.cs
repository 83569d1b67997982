/*
 * Sends health signals to the kiosk engine API: a ping and an alert, each a bodiless POST under
 * the health path and built on the base class's URL. Both calls return the same ping response
 * type.
 */
namespace Brarito.KioskEngine.PreferenceManager.KioskEngineApiClient.Health
{
  using Brarito.Core;
  using Brarito.Rental.Model.Health;
  using Brarito.Rental.Services.App;

  public class KioskEngineApiHealthClient : KioskEngineApiBaseClient
  {
    public static async System.Threading.Tasks.Task<APIResponse<HealthPingResponse>> SendPing()
    {
      var httpService = ServiceLocator.Instance.GetService<IHttpService>();
      var message = httpService.GenerateRequest(KioskEngineApiBaseUrl, $"{_apiPath}/ping", null, System.Net.Http.HttpMethod.Post, null);
      return await httpService.SendRequestAsync<HealthPingResponse>(message);
    }

    /// <summary>
    /// The alert reuses the ping response type, so callers read both results the same way.
    /// </summary>
    public static async System.Threading.Tasks.Task<APIResponse<HealthPingResponse>> SendAlert()
    {
      var httpService = ServiceLocator.Instance.GetService<IHttpService>();
      var message = httpService.GenerateRequest(KioskEngineApiBaseUrl, $"{_apiPath}/alert", null, System.Net.Http.HttpMethod.Post, null);
      return await httpService.SendRequestAsync<HealthPingResponse>(message);
    }

    private static string _apiPath = "api/health";
  }
}
