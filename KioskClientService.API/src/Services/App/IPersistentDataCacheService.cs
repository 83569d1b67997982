/*
 * Reads, writes and deletes persistent data by file name. Read takes flags for cache use, off by
 * default, and for logging, on by default.
 */
using System.Threading.Tasks;

namespace KioskClientService.API.Services.App
{
    /// <summary>
    /// Generic caching of PersistentData. Interacts with ConfigurationUpdater.
    /// </summary>
    public interface IPersistentDataCacheService
    {
        Task<PersistentDataWrapper<T>> Read<T>(string fileName, bool useCache = false, bool log = true) where T : IPersistentData;

        Task<bool> Write<T>(T persistentData, string fileName) where T : IPersistentData;

        bool Delete(string fileName);
    }
}
