/*
 * Every operation names a store and a table, and the single-item calls also name a key. GetAll
 * returns a whole table as a dictionary keyed by key name. Count returns a long. The close calls
 * act on one named store or on all of them.
 */
using System.Collections.Generic;

namespace Brarito.KioskEngine.ComponentModel
{
    /// <summary>
    /// Key/value tables inside named stores.
    /// </summary>
    public interface IDataStoreService
    {
        object Get(string dataStore, string tableName, string keyName);
        void Set(string dataStore, string tableName, string keyName, object value);
        Dictionary<string, object> GetAll(string dataStore, string tableName);
        IEnumerable<string> GetKeys(string dataStore, string tableName);
        long Count(string dataStore, string tableName);
        void Remove(string dataStore, string tableName, string keyName);
        void Clear(string dataStore, string tableName);
        void Drop(string dataStore, string tableName);
        void CloseStore(string dataStore);
        void CloseAllStores();
    }
}
