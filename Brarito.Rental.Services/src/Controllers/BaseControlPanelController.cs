/*
 * Gives control-panel views static helpers that turn a loosely typed result dictionary into typed
 * fields, and that forward user, audit and account calls to services found through the service
 * locator. Each helper looks up its service on every call. When that service is not registered,
 * the helper does nothing or returns false, so a caller cannot tell a missing service from a
 * refused request.
 */
using Brarito.Core;
using Brarito.Core.AuditService;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.Rental.Model;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.Health;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brarito.Rental.Services.Controllers
{
  public class BaseControlPanelController : BaseViewController
  {
    /// <summary>
    /// Returns null for a null dictionary. Otherwise absent string keys become empty strings and
    /// absent flag keys become false; for example, only {"user_name":"x"} gives UserName "x",
    /// StoreNumber "" and IsOnline false. A present key whose value is not of the cast type makes
    /// the cast throw.
    /// </summary>
    protected static BaseControlPanelController.ResultProperties ConvertResultProperties(IDictionary<string, object> dictionary)
    {
      BaseControlPanelController.ResultProperties resultProperties = (BaseControlPanelController.ResultProperties) null;
      if (dictionary != null)
        resultProperties = new BaseControlPanelController.ResultProperties()
        {
          StoreNumber = dictionary.Keys.Contains<string>("store_number") ? ((string) dictionary["store_number"]) : "",
          Response = dictionary.Keys.Contains<string>("response") ? ((string) dictionary["response"]) : "",
          UserName = dictionary.Keys.Contains<string>("user_name") ? ((string) dictionary["user_name"]) : "",
          Password = dictionary.Keys.Contains<string>("password") ? ((string) dictionary["password"]) : "",
          UseLdap = dictionary.Keys.Contains<string>("use_ldap") && (bool) dictionary["use_ldap"],
          IsOnline = dictionary.Keys.Contains<string>("is_online") && (bool) dictionary["is_online"],
          StandAlone = dictionary.Keys.Contains<string>("stand_alone") && (bool) dictionary["stand_alone"]
        };
      return resultProperties;
    }

    protected static void UpdateUserName(string userName)
    {
      IControlPanelService service = ServiceLocator.Instance.GetService<IControlPanelService>();
      if (service == null)
        return;
      service.LoggedInUser = userName;
    }

    protected static void InnerSendAuditEvent(
      string storeNumber,
      string eventType,
      string userName,
      string source,
      string message)
    {
      // The timestamp is local time from DateTime.Now, and no completion callback is passed, so
      // the outcome is not reported back.
      ServiceLocator.Instance.GetService<IHealthServices>()?.SendAuditEvent(storeNumber, eventType, DateTime.Now, userName, message, source, (RemoteServiceCallback) null);
    }

    protected static bool SecurityCreateUser(string userName, string password, int numberOfDaysToExpire)
    {
      ISecurityService service = ServiceLocator.Instance.GetService<ISecurityService>();
      // Returns false both when the service is missing and when creation is refused.
      return service != null && service.CreateUser(userName, password, numberOfDaysToExpire);
    }

    protected static bool SecurityAuthenticate(string userName, string password)
    {
      ISecurityService service = ServiceLocator.Instance.GetService<ISecurityService>();
      return service != null && service.Authenticate(userName, password);
    }

    protected static bool SecurityRemoveUser(string userName)
    {
      ISecurityService service = ServiceLocator.Instance.GetService<ISecurityService>();
      return service != null && service.RemoveUser(userName);
    }

    protected static bool SecurityUserExists(string userName)
    {
      ISecurityService service = ServiceLocator.Instance.GetService<ISecurityService>();
      if (service == null)
        return false;
      bool flag;
      // Returns what UserExists returns; the out flag is discarded.
      return service.UserExists(userName, out flag);
    }

    protected static bool SecurityIsAccountLocked(string userName)
    {
      ISecurityService service = ServiceLocator.Instance.GetService<ISecurityService>();
      if (service == null)
        return false;
      bool flag1;
      // Here the result is the out flag from UserExists, not its return value.
      service.UserExists(userName, out flag1);
      bool flag2 = flag1;
      return flag2;
    }

    protected static bool SecuritySlideExpirationDate(string userName, int numberOfDays)
    {
      ISecurityService service = ServiceLocator.Instance.GetService<ISecurityService>();
      return service != null && service.SlideExpirationDate(userName, numberOfDays);
    }

    /// <summary>
    /// Typed view of the dictionary read by ConvertResultProperties, with one property per
    /// recognised key.
    /// </summary>
    protected class ResultProperties
    {
      public string StoreNumber { get; set; }

      public string Response { get; set; }

      public string UserName { get; set; }

      public string Password { get; set; }

      public bool UseLdap { get; set; }

      public bool IsOnline { get; set; }

      public bool StandAlone { get; set; }
    }
  }
}
