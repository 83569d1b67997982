/*
 * Calls the kiosk engine API's kiosk health endpoints: a bodiless POST ping and a GET for ping
 * service information. Each call gets the HTTP service from the service locator and builds its
 * request on the base class's URL under the kioskhealth path.
 */
namespace Brarito.KioskEngine.PreferenceManager.KioskEngineApiClient.KioskHealth
{
  using Brarito.Core;
  using Brarito.Rental.Model.UpdateClientService.KioskHealth;
  using Brarito.Rental.Services.App;

  public class KioskEngineApiKioskHealthClient : KioskEngineApiBaseClient
  {
    public static async System.Threading.Tasks.Task<APIResponse<PingResponse>> SendPing()
    {
      var httpService = ServiceLocator.Instance.GetService<IHttpService>();
      var message = httpService.GenerateRequest(KioskEngineApiBaseUrl, $"{_apiPath}/ping", null, System.Net.Http.HttpMethod.Post, null);
      return await httpService.SendRequestAsync<PingResponse>(message);
    }

    /// <summary>
    /// Unlike the ping call, the reply is deserialized straight into PingServiceInfo rather than
    /// into a response wrapper type.
    /// </summary>
    public static async System.Threading.Tasks.Task<APIResponse<PingServiceInfo>> GetPingServerInfo()
    {
      var httpService = ServiceLocator.Instance.GetService<IHttpService>();
      var message = httpService.GenerateRequest(KioskEngineApiBaseUrl, $"{_apiPath}/getpingserviceinfo", null, System.Net.Http.HttpMethod.Get, null);
      return await httpService.SendRequestAsync<PingServiceInfo>(message);
    }

    private static string _apiPath = "api/kioskhealth";
  }
}
