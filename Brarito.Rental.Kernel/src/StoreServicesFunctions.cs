/*
 * Exposes store-service operations to Lua scripts under kernel.storesvcs_* names. Most calls look
 * up IStoreServices or IEnvironmentNotificationService in the ServiceLocator and quietly do
 * nothing, or return false, when the service is missing. The ops-market lookup returns its result
 * asynchronously through the callback service. Initial-sync configuration changes are relayed to a
 * Lua function registered and cleared under one shared key. A configuration file is also parsed
 * into an ops market and a server name.
 */
using System;
using System.IO;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.Lua;
using Brarito.Rental.Model;

namespace Brarito.Rental.Kernel
{
    internal static class StoreServicesFunctions 
    {
        [KernelFunction(Name = "kernel.storesvcs_getopsmarket")]
        internal static void GetOpsMarket(string storeNumber, LuaFunction completeCallback)
        {
            var service = ServiceLocator.Instance.GetService<IStoreServices>();
            if (service == null) return;

            var callbackService = ServiceLocator.Instance.GetService<ICallbackService>();
            if (callbackService == null) return;

            // The result is not handed to the Lua function directly. It is converted to a table
            // and queued on the callback service, which calls completeCallback with it. If either
            // service is missing, no callback is ever queued.
            service.GetOpsMarket(storeNumber, r => callbackService.EnqueueCallback(new ResultCallbackEntry
            {
                Function = completeCallback,
                Parameters = new LuaTable[] { r.AsTable() }
            }));
        }
        
        [KernelFunction(Name = "kernel.storesvcs_shouldreboot")]
        internal static bool ShouldReboot()
        {
            var service = ServiceLocator.Instance.GetService<IStoreServices>();
            if (service == null)
                return false;

            var rebootTime = service.GetRebootTime();
            if (!rebootTime.HasValue)
                return false;

            // Returns true within one minute either side of the reboot time, both ends inclusive,
            // on the local clock; for a reboot time of 03:00 that is 02:59 through 03:01.
            var now = DateTime.Now;
            var rebootBefore = rebootTime.Value.AddMinutes(-1);
            var rebootAfter = rebootTime.Value.AddMinutes(1);

            return now >= rebootBefore && now <= rebootAfter;
        }

        [KernelFunction(Name = "kernel.storesvcs_shouldruninitialsync")]
        internal static bool ShouldRunInitialSync()
        {
            var service = ServiceLocator.Instance.GetService<IStoreServices>();
            return service != null && service.ShouldRunInitialSync();
        }

        [KernelFunction(Name = "kernel.storesvcs_setruninitialsync")]
        internal static void SetRunInitialSync(bool flag)
        {
            var service = ServiceLocator.Instance.GetService<IStoreServices>();
            if (service == null) return;

            service.SetRunInitialSync(flag);
        }

        [KernelFunction(Name = "kernel.storesvcs_registerinitialsyncconfigcallback")]
        internal static void RegisterInitialSyncChangeCallback(LuaFunction callback)
        {
            var service = ServiceLocator.Instance.GetService<IEnvironmentNotificationService>();
            if (service == null) return;

            // This registration key must match the one passed to UnregisterConfigurationCallback
            // below, or clearing will not remove this handler.
            service.RegisterConfigurationCallback("iniital-sync-config-callback", (store, action, path, key, newValue) =>
            {
                if (callback == null) return;

                var storeSvc = ServiceLocator.Instance.GetService<IStoreServices>();
                if (storeSvc == null) return;

                // Only a "set" on the machine store's "Store" path for RunInitialSync or
                // InitialSyncType reaches Lua. The Lua function receives both values re-read from
                // the store service, not the changed value alone.
                if (store == "machine" && action == "set" && path == "Store")
                {
                    if (key == "RunInitialSync" || key == "InitialSyncType")
                        callback.Call(storeSvc.ShouldRunInitialSync(), storeSvc.GetInitialSyncType());
                }
            });
        }

        [KernelFunction(Name = "kernel.storesvcs_clearinitialsyncconfigcallback")]
        internal static void ClearInitialSyncChangeCallback()
        {
            var service = ServiceLocator.Instance.GetService<IEnvironmentNotificationService>();
            if (service == null) return;

            service.UnregisterConfigurationCallback("iniital-sync-config-callback");
        }

        [KernelFunction(Name = "kernel.storesvcs_issinglebilling")]
        internal static bool IsSingleBilling(byte? collectionMethod) => (collectionMethod.Value & 0x04) != 0;

        [KernelFunction(Name = "kernel.storesvcs_getkaseyainipath")]
        internal static string GetKaseyainiPath() => KaseyaMethods.GetKaseyaIniDPath();

        [KernelFunction(Name = "kernel.storesvcs_getopsmarketandkaseyaserverfromfile")]
        internal static LuaTable GetOpsMarketAndKaseyaServerFromFile(string path)
        {
            try
            {
                string[] lines = File.ReadAllLines(path);
                // Takes the first line starting with each key and strips the key name and any
                // leading whitespace. If a key is absent, the exception is caught below and null
                // is returned.
                string userNameLine = Array.Find(lines, p => p.StartsWith("User_Name")).RemoveString("User_Name").TrimStart();
                string serverNameLine = Array.Find(lines, p => p.StartsWith("Server_Name")).RemoveString("Server_Name").TrimStart();
                LogHelper.Instance.Log("KaseyaD.ini values: User_Name = {0}, Server_Name = {1}", userNameLine, serverNameLine);

                Char[] periodChar = ".".ToCharArray();
                // The ops market is the second dot-separated part of the user name; "a.b.c" gives
                // "b", and a value with no dot throws and ends in the catch.
                string opsMarket = userNameLine.Split(periodChar, 3)[1];
                // The server value is the third character of the first dot-separated part,
                // prefixed with a fixed word; "xy7z.host" gives that word followed by "7".
                string kaseyaServer = serverNameLine.Split(periodChar, 3)[0].Substring(2, 1).Insert(0, "Kaseya");
                LogHelper.Instance.Log("KaseyaD.ini parsed values: ops_market = {0}, kaseya_server = {1}", opsMarket, kaseyaServer);

                LuaTable returnValue = (LuaTable)ServiceLocator.Instance.GetService<IKernelService>().NewTable();
                returnValue["ops_market"] = opsMarket;
                returnValue["kaseya_server"] = kaseyaServer;
                return returnValue;
            }
            catch (Exception ex)
            {
                // Any read or parse failure is logged and returned to Lua as nil.
                LogHelper.Instance.Log("An unhandled exception was raised in StoreServicesFunctions.GetOpsMarketAndKaseyaServerFromFile.", ex);
                return null;
            }
        }
    }
}
