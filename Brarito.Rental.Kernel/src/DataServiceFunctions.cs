/*
 * Gives scripts access to a key-value data store, but only for the store named by CacheTableName.
 * Any other store name falls through to null, 0 or no action without touching any service. Reads
 * and writes go through the data store service, and Set and Remove also mirror the change into the
 * data service's cache tables. Failures are handled differently per function: Get, Remove, Clear
 * and Set log and swallow exceptions; GetAll and Count log and rethrow; GetKeys logs, raises a
 * corrupt-database notification and returns null; Close catches nothing. Failed writes raise at
 * most one health alert per daily window.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Lua;
using Brarito.Rental.Model.DataService;
using System;
using System.Timers;

namespace Brarito.Rental.Kernel
{
    public static class DataServiceFunctions
    {
        /// <summary>
        /// Once started, the timer fires every 24 hours and, through AutoReset, keeps firing. Each
        /// tick clears _cacheAlertSent so that a later write failure may alert again.
        /// </summary>
        private static readonly Timer _cacheAlertTimer = new Timer(TimeSpan.FromDays(1).TotalMilliseconds) { AutoReset = true };
        /// <summary>
        /// Throttle flag: true after a cache-write alert until the timer next elapses.
        /// </summary>
        private static bool _cacheAlertSent = false;

        /// <summary>
        /// Compared with string.Equals, so the match is exact and case-sensitive. A null dataStore
        /// throws NullReferenceException at that comparison. Each function then handles it as its
        /// catch block dictates, and DataServiceClose does not catch it at all.
        /// </summary>
        public static string CacheTableName = "cache";

        [KernelFunction(Name = "kernel.dataserviceget")]
        internal static object DataServiceGet(string dataStore, string tableName, string keyName)
        {
            try
            {
                if (dataStore.Equals(CacheTableName))
                {
                    var dataStoreService = ServiceLocator.Instance.GetService<IDataStoreService>();
                    // A missing data store service yields null, the same as a non-cache store or a
                    // caught exception.
                    return dataStoreService?.Get(dataStore, tableName, keyName);
                }
            }
            catch (Exception e)
            {
                LogHelper.Instance.Log(string.Format("An unhandled exception occured - DataServiceFunctions.DataServiceGet({0},{1},{2}).", dataStore, tableName, keyName), e);
            }

            return null;
        }

        [KernelFunction(Name = "kernel.dataservicegetall")]
        internal static LuaTable DataServiceGetAll(string dataStore, string tableName)
        {
            try
            {
                if (dataStore.Equals(CacheTableName))
                {
                    var dataStoreService = ServiceLocator.Instance.GetService<IDataStoreService>();
                    if (dataStoreService is null) { return null; }

                    var data = dataStoreService.GetAll(dataStore, tableName);
                    if (data == null) { return null; }

                    // Builds a table keyed by each record's key, plus a 1-based "keys" array in
                    // record order so scripts can iterate in order. For records a=1 and b=2, the
                    // result is {a=1, b=2, keys={"a","b"}}.
                    var kernelService = ServiceLocator.Instance.GetService<IKernelService>();

                    var keysTable = (LuaTable)kernelService.NewTable();
                    var cacheTable = (LuaTable)kernelService.NewTable();

                    int keyIndex = 1;
                    data.ForEach(r =>
                    {
                        keysTable[keyIndex] = r.Key;
                        cacheTable[r.Key] = r.Value;
                        keyIndex++;
                    });

                    // Written after the records, so a record whose key is "keys" is replaced by
                    // the key list.
                    cacheTable["keys"] = keysTable;

                    return cacheTable;
                }
            }
            catch (Exception e)
            {
                LogHelper.Instance.Log(string.Format("An unhandled exception occured - DataServiceFunctions.DataServiceGetAll({0},{1}).", dataStore, tableName), e);
                throw;
            }

            return null;
        }

        [KernelFunction(Name = "kernel.dataservicegetkeys")]
        internal static LuaTable DataServiceGetKeys(string dataStore, string tableName)
        {
            try
            {
                if (dataStore.Equals(CacheTableName))
                {
                    var kernelService = ServiceLocator.Instance.GetService<IKernelService>();
                    var table = (LuaTable)kernelService.NewTable();

                    var dataStoreService = ServiceLocator.Instance.GetService<IDataStoreService>();
                    // Without a data store service, an empty table is returned, whereas GetAll
                    // returns null in the same case.
                    if (dataStoreService is null) { return table; }

                    var keys = dataStoreService.GetKeys(dataStore, tableName);

                    // Lua sequences start at 1, so the first key goes to index 1.
                    var index = 1;
                    foreach (var key in keys)
                    {
                        table[index++] = key;
                    }

                    return table;
                }
            }
            catch (Exception e)
            {
                LogHelper.Instance.Log(string.Format("An unhandled exception occured - DataServiceFunctions.DataServiceGetKeys({0},{1}).", dataStore, tableName), e);

                // A failure to list keys is treated as a sign of a damaged store, so the
                // environment service is told before null is returned.
                var environmentService = ServiceLocator.Instance.GetService<IEnvironmentNotificationService>();
                environmentService?.RaiseCorruptDb();
            }

            return null;
        }

        [KernelFunction(Name = "kernel.dataservicecount")]
        internal static long DataServiceCount(string dataStore, string tableName)
        {
            try
            {
                if (dataStore.Equals(CacheTableName))
                {
                    var dataStoreService = ServiceLocator.Instance.GetService<IDataStoreService>();
                    // 0 stands for both a missing service and a non-cache store.
                    return dataStoreService?.Count(dataStore, tableName) ?? 0L;
                }
            }
            catch (Exception e)
            {
                LogHelper.Instance.Log(string.Format("An unhandled exception occured - DataServiceFunctions.DataServiceCount({0},{1}).", dataStore, tableName), e);
                throw;
            }

            return 0L;
        }

        [KernelFunction(Name = "kernel.dataserviceclose")]
        internal static void DataServiceClose(string dataStore)
        {
            LogHelper.Instance.Log("DataServiceFunctions.DataServiceClose called");

            if (dataStore.Equals(CacheTableName))
            {
                var dataStoreService = ServiceLocator.Instance.GetService<IDataStoreService>();
                dataStoreService?.CloseStore(dataStore);
            }
        }

        [KernelFunction(Name = "kernel.dataserviceremove")]
        internal static void DataServiceRemove(string dataStore, string tableName, string keyName)
        {
            try
            {
                if (dataStore.Equals(CacheTableName))
                {
                    var dataStoreService = ServiceLocator.Instance.GetService<IDataStoreService>();
                    if (dataStoreService is null) { return; }

                    dataStoreService.Remove(dataStore, tableName, keyName);

                    // The cache tables are updated only after the store removal returns. If Remove
                    // throws, the cache tables are not touched.
                    var dataService = ServiceLocator.Instance.GetService<IDataService>();
                    dataService.CacheTablesRemove(tableName, keyName);
                }
            }
            catch (Exception e)
            {
                LogHelper.Instance.Log(string.Format("An unhandled exception occured - DataServiceFunctions.DataServiceRemove({0},{1},{2}).", dataStore, tableName, keyName), e);
            }
        }

        [KernelFunction(Name = "kernel.dataserviceclear")]
        internal static void DataServiceClear(string dataStore, string tableName)
        {
            try
            {
                if (dataStore.Equals(CacheTableName))
                {
                    var dataStoreService = ServiceLocator.Instance.GetService<IDataStoreService>();
                    dataStoreService?.Clear(dataStore, tableName);
                }
            }
            catch (Exception e)
            {
                LogHelper.Instance.Log(string.Format("An unhandled exception occured - DataServiceFunctions.DataServiceClear({0},{1}).", dataStore, tableName), e);
            }
        }

        [KernelFunction(Name = "kernel.dataserviceset")]
        internal static void DataServiceSet(string dataStore, string tableName, string keyName, object data)
        {
            try
            {
                if (dataStore.Equals(CacheTableName))
                {
                    var dataStoreService = ServiceLocator.Instance.GetService<IDataStoreService>();
                    if (dataStoreService is null) { return; }

                    dataStoreService.Set(dataStore, tableName, keyName, data);

                    // Mirrors the write into the data service's cache tables after the store
                    // accepts it. A failing Set leaves the cache tables untouched and goes to the
                    // alert logic below.
                    var dataService = ServiceLocator.Instance.GetService<IDataService>();
                    dataService.CacheTablesUpdate(tableName, keyName, data);
                }
            }
            catch (Exception e)
            {
                LogHelper.Instance.Log(string.Format("An unhandled exception occured - DataServiceFunctions.DataServiceSet({0},{1},{2},{3}).", 
                    dataStore, tableName, keyName, Convert.ToString(data)), e);

                // The null-conditional comparison is needed because a null dataStore is one way to
                // reach this catch. It evaluates false there, so no alert is sent in that case. As
                // an example of the throttle: if the first alert starts the timer at hour 0,
                // resets happen at hours 24, 48 and so on. A failure at hour 30 then alerts, and
                // the next possible alert follows the reset at hour 48.
                if(dataStore?.Equals(CacheTableName) == true && !_cacheAlertSent)
                {
                    SendAlert(dataStore, tableName, keyName);

                    _cacheAlertSent = true;

                    // The Enabled check limits StartCacheAlertTimer to one call. That way the
                    // reset handler is subscribed once, and the schedule stays tied to the first
                    // alert.
                    if (!_cacheAlertTimer.Enabled)
                        StartCacheAlertTimer();
                }
            }
        }

        private static void SendAlert(string dataStore, string tableName, string keyName)
        {
            var healthServices = ServiceLocator.Instance.GetService<Model.Health.IHealthServices>();
            // With no health service the alert is dropped, but the caller still sets
            // _cacheAlertSent.
            if (healthServices is null) { return; }

            var storeManager = ServiceLocator.Instance.GetService<Model.IStoreManager>();

            // The kiosk id is null when no store manager is registered. The key, table and store
            // names go into the HTML body, and the timestamp is local time.
            healthServices.SendAlert(
                storeManager?.KioskId.ToString(),
                "ApplicationCrash",
                "mm:DataStoreError, SOFT-FILE03",
                "<h2>Kiosk Engine Data File Error</h2><p>Could not find key [ " + keyName + " ] in table [ " + tableName + " ] for data store [ " + dataStore + " ]</p>",
                DateTime.Now);
        }

        private static void StartCacheAlertTimer()
        {
            _cacheAlertTimer.Elapsed += ResetCacheAlertSent;
            _cacheAlertTimer.Start();
        }

        private static void ResetCacheAlertSent(object sender, ElapsedEventArgs e)
        {
            _cacheAlertSent = false;
        }
    }
}
