/*
 * Keeps three levels in memory: store name, then table, then key, then value. A store is loaded
 * from its file the first time any call names it and is then cached. Every public method locks
 * m_stores, so loading, changing and saving happen one at a time within this instance. Readers
 * never create tables; only Set does. Each change rewrites the whole store file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brarito.KioskEngine.ComponentModel;
using Newtonsoft.Json;

namespace Brarito.KioskEngine.Environment
{
    /// <summary>
    /// Key/value tables inside named stores; each store is a JSON file in the data folder, read when first
    /// used and written on every change.
    /// </summary>
    public class DataStoreService : IDataStoreService
    {
        private readonly string m_folder;
        /// <summary>
        /// Store names match case-insensitively. The tables and keys inside come from JsonConvert
        /// or new Dictionary with the default comparer, so their names are case-sensitive.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, Dictionary<string, object>>> m_stores =
            new Dictionary<string, Dictionary<string, Dictionary<string, object>>>(StringComparer.OrdinalIgnoreCase);

        public DataStoreService(string dataPath)
        {
            m_folder = Path.Combine(dataPath, "DataStore");
        }

        public object Get(string dataStore, string tableName, string keyName)
        {
            lock (m_stores)
            {
                var table = GetTable(dataStore, tableName, false);
                // A missing store, table or key gives null, as does a stored null; the caller
                // cannot tell these cases apart.
                return table != null && table.TryGetValue(keyName, out var value) ? value : null;
            }
        }

        public void Set(string dataStore, string tableName, string keyName, object value)
        {
            lock (m_stores)
            {
                // The write happens at once: each Set rewrites the whole file.
                GetTable(dataStore, tableName, true)[keyName] = value;
                Save(dataStore);
            }
        }

        public Dictionary<string, object> GetAll(string dataStore, string tableName)
        {
            lock (m_stores)
            {
                var table = GetTable(dataStore, tableName, false);
                // The copy keeps the caller's changes out of the cache. It is shallow, so the
                // value objects themselves are shared.
                return table == null ? new Dictionary<string, object>() : new Dictionary<string, object>(table);
            }
        }

        public IEnumerable<string> GetKeys(string dataStore, string tableName)
        {
            lock (m_stores)
            {
                var table = GetTable(dataStore, tableName, false);
                // ToList takes a snapshot, so later changes to the table do not affect the
                // returned list.
                return table == null ? new List<string>() : table.Keys.ToList();
            }
        }

        public long Count(string dataStore, string tableName)
        {
            lock (m_stores)
            {
                // 0 when the store or table is missing.
                return GetTable(dataStore, tableName, false)?.Count ?? 0;
            }
        }

        public void Remove(string dataStore, string tableName, string keyName)
        {
            lock (m_stores)
            {
                // The file is rewritten only when the key existed.
                if (GetTable(dataStore, tableName, false)?.Remove(keyName) == true)
                    Save(dataStore);
            }
        }

        public void Clear(string dataStore, string tableName)
        {
            lock (m_stores)
            {
                var table = GetTable(dataStore, tableName, false);
                if (table == null)
                    return;
                // Clear keeps the emptied table, which is saved as {}. Drop, by contrast, removes
                // the table itself.
                table.Clear();
                Save(dataStore);
            }
        }

        public void Drop(string dataStore, string tableName)
        {
            lock (m_stores)
            {
                // GetStore loads the store if needed. The file is saved only when the table
                // existed.
                if (GetStore(dataStore).Remove(tableName))
                    Save(dataStore);
            }
        }

        public void CloseStore(string dataStore)
        {
            lock (m_stores)
            {
                // Every change has already been saved, so dropping the cached store loses nothing;
                // the next call reloads it from the file.
                m_stores.Remove(dataStore);
            }
        }

        public void CloseAllStores()
        {
            lock (m_stores)
            {
                m_stores.Clear();
            }
        }

        private Dictionary<string, Dictionary<string, object>> GetStore(string dataStore)
        {
            // Even a read-only call caches the store here, as an empty store when no file exists.
            if (!m_stores.TryGetValue(dataStore, out var store))
            {
                string file = StoreFile(dataStore);
                // Values come back as Json.NET's untyped forms. For example, a saved int 5 is read
                // back as long 5, and an object is read back as a JObject.
                store = File.Exists(file)
                    ? JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, object>>>(File.ReadAllText(file))
                    : new Dictionary<string, Dictionary<string, object>>();
                m_stores[dataStore] = store;
            }
            return store;
        }

        private Dictionary<string, object> GetTable(string dataStore, string tableName, bool create)
        {
            var store = GetStore(dataStore);
            // With create false, a missing table is returned as null, which the callers check for.
            if (!store.TryGetValue(tableName, out var table) && create)
            {
                table = new Dictionary<string, object>();
                store[tableName] = table;
            }
            return table;
        }

        private void Save(string dataStore)
        {
            Directory.CreateDirectory(m_folder);
            // m_stores[dataStore] is present because every caller has already gone through
            // GetStore.
            File.WriteAllText(StoreFile(dataStore), JsonConvert.SerializeObject(m_stores[dataStore], Formatting.Indented));
        }

        private string StoreFile(string dataStore)
        {
            // For example, the store "Settings" is saved as DataStore\Settings.json under the data
            // folder.
            return Path.Combine(m_folder, dataStore + ".json");
        }
    }
}
