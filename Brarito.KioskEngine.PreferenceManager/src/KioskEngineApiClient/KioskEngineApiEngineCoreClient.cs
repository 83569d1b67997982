/*
 * Wraps the kiosk engine API's engine core endpoints as static async calls: reads of engine
 * versions and store info, preference lookups by page and setting name, and reads and writes of
 * machine settings and application state values. Each raw call resolves the HTTP service from the
 * service locator, builds a request relative to the base class's URL and returns the typed API
 * response. The generic overloads sit on top of the raw getters and turn the response's string
 * content into a type the caller chooses, falling back to a supplied default.
 */
namespace Brarito.KioskEngine.PreferenceManager.KioskEngineApiClient
{
  using System;
  using Brarito.Core;
  using Brarito.KioskEngine.ComponentModel;
  using Brarito.KioskEngine.ComponentModel.ApiService.EngineCore;
  using Brarito.Rental.Services.App;

  public class KioskEngineApiEngineCoreClient : KioskEngineApiBaseClient
  {
    public static async System.Threading.Tasks.Task<APIResponse<EngineCoreKioskEngineVersionResponse>> GetKioskEngineVersions()
    {
      var httpService = ServiceLocator.Instance.GetService<IHttpService>();
      var message = httpService.GenerateRequest(KioskEngineApiBaseUrl, $"{_apiPath}/getkioskengineversions", null, System.Net.Http.HttpMethod.Get, null);
      return await httpService.SendRequestAsync<EngineCoreKioskEngineVersionResponse>(message);
    }

    public static async System.Threading.Tasks.Task<APIResponse<GetStoreInfoResponse>> GetStoreInfo()
    {
      var httpService = ServiceLocator.Instance.GetService<IHttpService>();
      var message = httpService.GenerateRequest(KioskEngineApiBaseUrl, $"{_apiPath}/getstoreinfo", null, System.Net.Http.HttpMethod.Get, null);
      return await httpService.SendRequestAsync<GetStoreInfoResponse>(message);
    }

    /// <summary>
    /// Page and setting names go into the query string as given, without escaping.
    /// </summary>
    public static async System.Threading.Tasks.Task<APIResponse<GetPreferenceValueResponse>> GetPreferenceValue(string pageName, string settingName)
    {
      var httpService = ServiceLocator.Instance.GetService<IHttpService>();
      var message = httpService.GenerateRequest(KioskEngineApiBaseUrl, $"{_apiPath}/getpreferencevalue?pageName={pageName}&settingName={settingName}", null, System.Net.Http.HttpMethod.Get, null);
      return await httpService.SendRequestAsync<GetPreferenceValueResponse>(message);
    }

    public static async System.Threading.Tasks.Task<APIResponse<MachineSettingValueResponse>> GetMachineSettingValue(string settingPath, string settingName)
    {
      var httpService = ServiceLocator.Instance.GetService<IHttpService>();
      var message = httpService.GenerateRequest(KioskEngineApiBaseUrl, $"{_apiPath}/machinesettingvalue?settingPath={settingPath}&settingName={settingName}", null, System.Net.Http.HttpMethod.Get, null);
      return await httpService.SendRequestAsync<MachineSettingValueResponse>(message);
    }

    /// <summary>
    /// The raw read is awaited outside the try block, so failures of the request itself reach the
    /// caller. Only the status check, the cast of the response to a string-content response and the
    /// conversion are guarded. A non-success status, null content, a failed cast or a throwing
    /// conversion each yield defaultValue. For example, with T as int and content "15", the result
    /// is whatever ConversionHelper.ChangeType makes of "15" for int, or the default if that
    /// throws.
    /// </summary>
    public static async System.Threading.Tasks.Task<T> GetMachineSettingValue<T>(string settingPath, string settingName, T defaultValue)
    {
      var body = await GetMachineSettingValue(settingPath, settingName);
      try
      {
        // The null-conditional guards a null response object, so a success status with no payload
        // falls through to the default.
        if (body.IsSuccessStatusCode && ((ApiServiceBaseResponse<string>) body.Response)?.Content != null)
        {
          return (T) Brarito.Core.ConversionHelper.ChangeType(((ApiServiceBaseResponse<string>) body.Response).Content, typeof(T));
        }
      }
      catch
      {
      }
      return defaultValue;
    }

    public static async System.Threading.Tasks.Task<APIResponse<MachineSettingValueResponse>> SetMachineSettingValue(string settingPath, string settingName, string value)
    {
      var httpService = ServiceLocator.Instance.GetService<IHttpService>();
      // The new value travels in the query string of a POST with no body, escaped so that
      // values containing reserved URL characters arrive intact.
      var message = httpService.GenerateRequest(KioskEngineApiBaseUrl, $"{_apiPath}/machinesettingvalue?settingPath={settingPath}&settingName={settingName}&value={Uri.EscapeDataString(value ?? string.Empty)}", null, System.Net.Http.HttpMethod.Post, null);
      return await httpService.SendRequestAsync<MachineSettingValueResponse>(message);
    }

    /// <summary>
    /// Application state values are keyed by setting name alone, with no setting path.
    /// </summary>
    public static async System.Threading.Tasks.Task<APIResponse<ApplicationStateValueResponse>> GetApplicationStateValue(string settingName)
    {
      var httpService = ServiceLocator.Instance.GetService<IHttpService>();
      var message = httpService.GenerateRequest(KioskEngineApiBaseUrl, $"{_apiPath}/applicationstatevalue?settingName={settingName}", null, System.Net.Http.HttpMethod.Get, null);
      return await httpService.SendRequestAsync<ApplicationStateValueResponse>(message);
    }

    /// <summary>
    /// Follows the machine-setting overload: request errors propagate, while a failed status, null
    /// content or any exception in the cast or conversion returns defaultValue.
    /// </summary>
    public static async System.Threading.Tasks.Task<T> GetApplicationStateValue<T>(string settingName, T defaultValue)
    {
      var body = await GetApplicationStateValue(settingName);
      try
      {
        if (body.IsSuccessStatusCode && ((ApiServiceBaseResponse<string>)body.Response)?.Content != null)
        {
          return (T)Brarito.Core.ConversionHelper.ChangeType(((ApiServiceBaseResponse<string>)body.Response).Content, typeof(T));
        }
      }
      catch
      {
      }
      return defaultValue;
    }

    public static async System.Threading.Tasks.Task<APIResponse<ApplicationStateValueResponse>> SetApplicationStateValue(string settingName, string value)
    {
      var httpService = ServiceLocator.Instance.GetService<IHttpService>();
      // As with machine settings, the name is sent unescaped and the value escaped in the query
      // string of a bodiless POST.
      var message = httpService.GenerateRequest(KioskEngineApiBaseUrl, $"{_apiPath}/applicationstatevalue?settingName={settingName}&value={Uri.EscapeDataString(value ?? string.Empty)}", null, System.Net.Http.HttpMethod.Post, null);
      return await httpService.SendRequestAsync<ApplicationStateValueResponse>(message);
    }

    private static string _apiPath = "api/enginecore";
  }
}
