using System;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Lua;

namespace Brarito.KioskEngine.Kernel
{
    /// <summary>
    /// The Kernel[Events]/Functions[Declarationns]/DataStoreFunctions.cs file contains definitions for all public data store
    /// functions.
    /// </summary>
    internal static class DataStoreFunctions
    {
        /// <summary>
        /// Retrieves a value from a data store, given the data store name, table name, and the key name within that table.
        /// </summary>
        /// <param name="dataStore">The name of the data store.</param>
        /// <param name="tableName">The name of the table within a data store.</param>
        /// <param name="keyName">The key within a table to retrieve.</param>
        /// <returns>The stored value, or NULL.</returns>
        [KernelFunction(Name = "kernel.datastoreget")]
        internal static object Get(string dataStore, string tableName, string keyName)
        {
            try
            {
                IDataStoreService dataStoreService = ServiceLocator.Instance.GetService<IDataStoreService>();
                return dataStoreService?.Get(dataStore, tableName, keyName);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log($"An exception was raised in Kernel.DataStoreFunctions.Get({dataStore},{tableName},{keyName}).", ex);
                // After logging, failure handling for this store is passed on; the script then
                // receives NULL, as it does for a missing key.
                EnvironmentFunctions.HandleDataStoreErrors(dataStore);
            }
            return null;
        }

        /// <summary>
        /// Retrieves all values in a table within a data store, given the data store name table name. Kernels LuaRuntime's details are used to serialize
        /// the data into LuaTable format.
        /// </summary>
        /// <param name="dataStore">The name of the data store.</param>
        /// <param name="tableName">The name of the table within a data store.</param>
        /// <returns>A LuaTable containing the data that was in the data store.</returns>
        [KernelFunction(Name = "kernel.datastoregetall")]
        internal static LuaTable GetAll(string dataStore, string tableName)
        {
            try
            {
                IDataStoreService dataStoreService = ServiceLocator.Instance.GetService<IDataStoreService>();
                if (dataStoreService == null)
                {
                    return null;
                }

                var results = dataStoreService.GetAll(dataStore, tableName);
                if (results == null)
                {
                    return null;
                }

                // Add the keys, using a special literal because no LuaTables should produce this.
                var keysTable = new LuaTable(KernelService.Instance.LuaRuntime);
                var cacheTable = new LuaTable(KernelService.Instance.LuaRuntime);
                // Key positions start at 1, following Lua array convention.
                int i = 1;
                results.ForEach(r =>
                {
                    keysTable[i] = r.Key;
                    cacheTable[r.Key] = r.Value;
                    ++i;
                });

                cacheTable["keys"] = keysTable;
                return cacheTable;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log($"An exception was raised in Kernel.DataStoreFunctions.GetAll({dataStore},{tableName}).", ex);
                EnvironmentFunctions.HandleDataStoreErrors(dataStore);
            }

            return null;
        }

        /// <summary>
        /// Clears a table by dropping all its values, given the data store name and the table name.
        /// </summary>
        /// <param name="dataStore">The name of the data store.</param>
        /// <param name="tableName">The name of the table within a data store.</param>
        [KernelFunction(Name = "kernel.datastoreclear")]
        internal static void Clear(string dataStore, string tableName)
        {
            // The service is resolved outside the try here, so only the Clear call itself is
            // caught.
            IDataStoreService dataStoreService = ServiceLocator.Instance.GetService<IDataStoreService>();
            if (dataStoreService == null)
            {
                return;
            }

            try
            {
                dataStoreService.Clear(dataStore, tableName);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log($"An exception was raised in Kernel.DataStoreFunctions.Clear({dataStore},{tableName}).", ex);
                EnvironmentFunctions.HandleDataStoreErrors(dataStore);
            }
        }

        /// <summary>
        /// Sets a value for a given store and table within a store and key and value.
        /// </summary>
        /// <param name="dataStore">The name of the data store.</param>
        /// <param name="tableName">The name of the table within a data store.</param>
        /// <param name="keyName">The name of the key set.</param>
        /// <param name="value">The value to set.</param>
        [KernelFunction(Name = "kernel.datastoreset")]
        internal static void Set(string dataStore, string tableName, string keyName, object value)
        {
            try
            {
                IDataStoreService dataStoreService = ServiceLocator.Instance.GetService<IDataStoreService>();
                if (dataStoreService == null)
                {
                    return;
                }

                dataStoreService.Set(dataStore, tableName, keyName, value);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log($"An exception was raised in Kernel.DataStoreFunctions.Set({dataStore},{tableName},{keyName}).", ex);
                EnvironmentFunctions.HandleDataStoreErrors(dataStore);
            }
        }

        /// <summary>
        /// Returns the number of keys contained in a table name within a data store.
        /// </summary>
        /// <param name="dataStore">The name of the data store.</param>
        /// <param name="tableName">The name of the table within a data store.</param>
        /// <returns>The count of the number of keys contained within the table.</returns>
        [KernelFunction(Name = "kernel.datastorecount")]
        internal static long Count(string dataStore, string tableName)
        {
            try
            {
                IDataStoreService dataStoreService = ServiceLocator.Instance.GetService<IDataStoreService>();
                // A missing service counts as zero keys, the same value returned after an error.
                return dataStoreService?.Count(dataStore, tableName) ?? 0;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log($"An exception was raised in Kernel.DataStoreFunctions.Count({dataStore},{tableName}).", ex);
                EnvironmentFunctions.HandleDataStoreErrors(dataStore);
            }

            return 0;
        }

        /// <summary>
        /// Removes the contents of a key in a table names within a named data store.
        /// </summary>
        /// <param name="dataStore">The name of the data store.</param>
        /// <param name="tableName">The name of the table within a data store.</param>
        /// <param name="keyName">The name of the key whose value should be removed.</param>
        [KernelFunction(Name = "kernel.datastoreremove")]
        internal static void Remove(string dataStore, string tableName, string keyName)
        {
            try
            {
                IDataStoreService dataStoreService = ServiceLocator.Instance.GetService<IDataStoreService>();
                if (dataStoreService == null)
                {
                    return;
                }

                dataStoreService.Remove(dataStore, tableName, keyName);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log($"An exception was raised in Kernel.DataStoreFunctions.Remove({dataStore},{tableName},{keyName}).", ex);
                EnvironmentFunctions.HandleDataStoreErrors(dataStore);
            }
        }

        /// <summary>
        /// Returns a LuaTable that contains the keys [an ArrayTable] in a table within a data store.
        /// </summary>
        /// <param name="dataStore">The name of the data store.</param>
        /// <param name="tableName">The name of the table within a data store.</param>
        /// <returns>A LuaTable containing the keys in that data store.</returns>
        [KernelFunction(Name = "kernel.datastoregetkeys")]
        internal static LuaTable GetKeys(string dataStore, string tableName)
        {
            try
            {
                // A missing service gives an empty table, but an error gives NULL, so callers must
                // handle both.
                var values = new LuaTable(KernelService.Instance.LuaRuntime);
                IDataStoreService dataStoreService = ServiceLocator.Instance.GetService<IDataStoreService>();
                if (dataStoreService == null)
                {
                    return values;
                }

                var keyCollection = dataStoreService.GetKeys(dataStore, tableName);
                var index = 1;
                foreach (var keyName in keyCollection)
                {
                    values[index++] = keyName;
                }

                return values;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log($"An exception was raised in Kernel.DataStoreFunctions.GetKeys({dataStore},{tableName}).", ex);
                EnvironmentFunctions.HandleDataStoreErrors(dataStore);
            }
            return null;
        }

        /// <summary>
        /// Commands the data store service to close all data stores it is aware of.
        /// </summary>
        [KernelFunction(Name = "kernel.datastorecloseall")]
        internal static void CloseAllDataStores()
        {
            try
            {
                IDataStoreService dataStoreService = ServiceLocator.Instance.GetService<IDataStoreService>();
                if (dataStoreService == null)
                {
                    return;
                }

                dataStoreService.CloseAllStores();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log($"An exception was raised in Kernel.DataStoreFunctions.CloseAllDataStores()", ex);
                // "ALL" is passed because every store is affected when closing all of them fails.
                EnvironmentFunctions.HandleDataStoreErrors("ALL");
            }
        }

        /// <summary>
        /// Closes the data store identified by the provided name.
        /// </summary>
        /// <param name="name">The name of the datastore.</param>
        [KernelFunction(Name = "kernel.datastoreclose")]
        internal static void CloseDataStore(string name)
        {
            try
            {
                IDataStoreService dataStoreService = ServiceLocator.Instance.GetService<IDataStoreService>();
                if(dataStoreService == null)
                {
                    return;
                }

                dataStoreService.CloseStore(name);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log($"An exception was raised in Kernel.DataStoreFunctions.CloseDataStore({name}).", ex);
                EnvironmentFunctions.HandleDataStoreErrors(name);
            }
        }

        /// <summary>
        /// Drops a data store from disk.
        /// </summary>
        /// <param name="dataStore">The name of the data store.</param>
        /// <param name="tableName">The name of the table within a data store.</param>
        [KernelFunction(Name = "kernel.datastoredrop")]
        internal static void DropDataStore(string dataStore, string tableName)
        {
            try
            {
                IDataStoreService dataStoreService = ServiceLocator.Instance.GetService<IDataStoreService>();
                if(dataStoreService == null)
                {
                    return;
                }

                dataStoreService.Drop(dataStore, tableName);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log($"An exception was raised in Kernel.DataStoreFunctions.DropDataStore({dataStore},{tableName}).", ex);
                EnvironmentFunctions.HandleDataStoreErrors(dataStore);
            }
        }
    }
}
