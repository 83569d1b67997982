/*
 * Exposes health reporting and version listing to Lua scripts under the names given in each
 * KernelFunction attribute, resolving every service from ServiceLocator at call time. The public
 * alert and audit functions route into private helpers and always pass a null callback, so no
 * result reaches Lua from them. The enqueue functions and helpers return quietly when a required
 * service is absent. GetSoftwareVersions builds a Lua table from macro values, extension names and
 * bundle versions, and writes device service versions back into the macro service.
 */
using System;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.Lua;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Health;

namespace Brarito.Rental.Kernel
{
  internal static class HealthServicesFunctions
  {
    [KernelFunction(Name = "kernel.healthsvcs_sendalert")]
    internal static void SendAlert(string storeNumber, string alertType, string message)
    {
      // Passes a null subtype and a null callback, so the helper sends with no result callback.
      HealthServicesFunctions.InnerSendAlert(storeNumber, alertType, (string) null, message, (LuaFunction) null);
    }

    [KernelFunction(Name = "kernel.healthsvcs_sendalert2")]
    internal static void SendAlert(string storeNumber, string alertType, string subType, string message)
    {
      HealthServicesFunctions.InnerSendAlert(storeNumber, alertType, subType, message, (LuaFunction) null);
    }

    [KernelFunction(Name = "kernel.healthsvcs_sendauditevent")]
    internal static void SendAuditEvent(string storeNumber, string eventType, string userName, string source, string message)
    {
      HealthServicesFunctions.InnerSendAuditEvent(storeNumber, eventType, userName, source, message, (LuaFunction) null);
    }

    [KernelFunction(Name = "kernel.healthsvcs_enqueuestatistic")]
    internal static void EnqueueStatistic(string name, string value)
    {
      // Returns without doing anything when no health service is registered, so the call from Lua
      // is dropped instead of failing.
      IHealthServices service = ServiceLocator.Instance.GetService<IHealthServices>();
      if (service == null)
        return;
      service.EnqueueStatistic(name, value);
    }

    [KernelFunction(Name = "kernel.healthsvcs_enqueueproperty")]
    internal static void EnqueueProperty(string name, string value)
    {
      // The null-conditional gives the same silent skip as EnqueueStatistic when the service is
      // missing.
      ServiceLocator.Instance.GetService<IHealthServices>()?.EnqueueProperty(name, value);
    }

    [KernelFunction(Name = "kernel.getsoftwareversions")]
    internal static LuaTable GetSoftwareVersions()
    {
      LuaTable luaTable = (LuaTable) ServiceLocator.Instance.GetService<IKernelService>().NewTable();
      IMacroService service1 = ServiceLocator.Instance.GetService<IMacroService>();
      if (service1 != null)
      {
        // EngineVersion is stored as returned, even when null, while the HAL entries fall back to
        // "Not Found".
        luaTable[(object) "Kiosk Engine"] = (object) service1["EngineVersion"];
        luaTable[(object) "Hal Service"] = (object) (service1["HALServiceVersion"] ?? "Not Found");
        luaTable[(object) "Hal Client"] = (object) (service1["HALVersion"] ?? "Not Found");
      }
      IKernelExtensionService service2 = ServiceLocator.Instance.GetService<IKernelExtensionService>();
      if (service2 != null)
      {
        foreach (IKernelExtension extension in service2.Extensions)
        {
          // Keeps only the text after the last dot. For example, "A.B.Foo" gives num 3 and the key
          // "[Extension] Foo". A name with no dot gives -1, so the whole name is used. Extensions
          // with the same short name write to the same key.
          int num = extension.Name.LastIndexOf('.');
          string key = "[Extension] " + extension.Name.Substring(num + 1);
          luaTable[(object) key] = (object) extension.Version;
        }
      }
      IResourceBundleService service3 = ServiceLocator.Instance.GetService<IResourceBundleService>();
      if (service3 != null)
      {
        foreach (Brarito.REDS.Framework.IBundleSpecifier bundle in service3.Bundles)
        {
          // A bundle of type T named N is stored under the key "[T bundle] N".
          string key = "[" + bundle.Type.ToString() + " bundle] " + bundle.Name;
          luaTable[(object) key] = (object) bundle.Version.ToString();
        }
      }
      IDeviceServiceClientHelper service4 = ServiceLocator.Instance.GetService<IDeviceServiceClientHelper>();
      // These values are written into the macro service, not the returned table. Each one becomes
      // "Not Found" when the helper or its version is null.
      if (service1 != null)
      {
        service1["DeviceServiceVersion"] = (service4?.DeviceServiceVersion?.ToString() ?? "Not Found");
        service1["DeviceServiceClientVersion"] = (service4?.DeviceServiceClientVersion?.ToString() ?? "Not Found");
      }
      return luaTable;
    }

    private static void InnerSendAlert(
      string storeNumber,
      string alertType,
      string subType,
      string message,
      LuaFunction callback)
    {
      IHealthServices service1 = ServiceLocator.Instance.GetService<IHealthServices>();
      if (service1 == null)
        return;
      // Both services are required. If either is missing, nothing is sent, even when no callback
      // was given.
      ICallbackService service2 = ServiceLocator.Instance.GetService<ICallbackService>();
      if (service2 == null)
        return;
      RemoteServiceCallback remoteMethod = (RemoteServiceCallback) null;
      if (callback != null)
        remoteMethod = (RemoteServiceCallback) (r => service2.EnqueueCallback((ICallbackEntry) new ResultCallbackEntry()
        {
          Function = callback,
          Parameters = (object[]) new LuaTable[1]
          {
            r.AsTable()
          }
        }));
      // The timestamp is local time taken when the alert is sent.
      service1.SendAlert(storeNumber, alertType, subType, message, DateTime.Now, remoteMethod, (Action) null, false);
    }

    private static void InnerSendAuditEvent(
      string storeNumber,
      string eventType,
      string userName,
      string source,
      string message,
      LuaFunction callback)
    {
      IHealthServices service1 = ServiceLocator.Instance.GetService<IHealthServices>();
      if (service1 == null)
        return;
      ICallbackService service2 = ServiceLocator.Instance.GetService<ICallbackService>();
      if (service2 == null)
        return;
      RemoteServiceCallback remoteMethod = (RemoteServiceCallback) null;
      if (callback != null)
        remoteMethod = (RemoteServiceCallback) (r => service2.EnqueueCallback((ICallbackEntry) new ResultCallbackEntry()
        {
          Function = callback,
          Parameters = (object[]) new LuaTable[1]
          {
            r.AsTable()
          }
        }));
      // Message is passed before source here, the reverse of this method's own parameter order.
      service1.SendAuditEvent(storeNumber, eventType, DateTime.Now, userName, message, source, remoteMethod);
    }
  }
}
