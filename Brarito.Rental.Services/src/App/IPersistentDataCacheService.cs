using Newtonsoft.Json;
using Brarito.Core;

namespace Brarito.Rental.Services.App
{
    /// <summary>
    /// Service for handling the cache for persisted data.
    /// </summary>
    public interface IPersistentDataCacheService
    {
        /// <summary>
        /// Get the data from the cache or read it from the file.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="useCache"></param>
        /// <returns></returns>
        PersistentDataWrapper<T> Read<T>(string fileName, bool useCache = false) where T : IPersistentData;

        /// <summary>
        /// Write the cached version as a json file.
        /// </summary>
        /// <param name="persistentData"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        bool Write<T>(T persistentData, string fileName) where T : IPersistentData;

        /// <summary>
        /// Delete the cache and the persisted file.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        bool Delete(string fileName);

        /// <summary>
        /// Check if the cache and file exist.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        bool Exists(string fileName);
    }
}
