/*
 * Saves and loads typed objects as indented JSON files in a DataCache folder under the store's
 * application data path, with an optional in-memory cache keyed by file name. Read consults the
 * cache only when asked and fills it after a disk read. Write and Delete drop the cached entry, so
 * the next cached Read goes back to disk. Every public method logs its call and turns an exception
 * into a logged null or false result.
 */
using Newtonsoft.Json;
using Brarito.Core;
using Brarito.Rental.Model;
using System;
using System.Collections.Generic;
using System.IO;

namespace Brarito.Rental.Services.App
{
    public class PersistentDataCacheService : IPersistentDataCacheService
    {
        private string _dataCachePath;
        private readonly LogHelper _logger = LogHelper.Instance;
        /// <summary>
        /// Resolved once, when the service is constructed, through the service locator.
        /// </summary>
        private readonly IStoreManager _storeManager = ServiceLocator.Instance.GetService<IStoreManager>();
        /// <summary>
        /// Holds boxed wrappers, or null for a file that was missing when it was read.
        /// </summary>
        private readonly Dictionary<string, object> _cache = new Dictionary<string, object>();

        public PersistentDataWrapper<T> Read<T>(string fileName, bool useCache = false) where T : IPersistentData
        {
            try
            {
                _logger?.LogInformation($"PersistentDataCacheService.Read({fileName},useCache={useCache})");

                PersistentDataWrapper<T> retVal = null;

                // A stored null does not count as a hit, so a file missing at the first cached
                // read is looked for again on each later call.
                if (useCache && _cache.TryGetValue(fileName, out object cachedValue) && cachedValue != null)
                {
                    _logger?.LogInformation("PersistentDataCacheService.Read - Found cached value");
                    // If the entry was cached under a different T, the as cast returns null.
                    return cachedValue as PersistentDataWrapper<T>;
                }

                var filePath = GetDataFilePath(fileName);

                if (File.Exists(filePath))
                {
                    // A missing file leaves retVal null, while invalid JSON throws and ends in the
                    // catch, which returns null.
                    retVal = JsonConvert.DeserializeObject<PersistentDataWrapper<T>>(File.ReadAllText(filePath));
                }

                if (useCache)
                {
                    _cache[fileName] = retVal;
                }

                return retVal;
            }
            catch (Exception e)
            {
                _logger?.LogException("PersistentDataCacheService.Read - unhandled exception occurred", e);
            }

            return null;
        }

		public bool Write<T>(T data, string fileName) where T : IPersistentData
        {
            try
            {
                _logger?.LogInformation($"PersistentDataCacheService.Write({fileName})");

                // Modified uses local time and DataType the full type name, and both are stored
                // alongside the payload.
                var serializeObject = JsonConvert.SerializeObject(new PersistentDataWrapper<T>
                {
                    Data = data,
                    Modified = DateTime.Now,
                    DataType = typeof(T).FullName
                }, Formatting.Indented, new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                });
                File.WriteAllText(GetDataFilePath(fileName), serializeObject);

                // Remove any cached value that may be stored for this file name
                if (_cache.ContainsKey(fileName))
                {
                    _logger?.LogInformation("PersistentDataCacheService.Write - clearing cached value");
                    _cache.Remove(fileName);
                }

                return true;
            }
            catch (Exception e)
            {
                _logger?.LogException("PersistentDataCacheService.Write - unhandled exception occurred", e);
            }

            return false;
        }

        public bool Delete(string fileName)
        {
            try
            {
                _logger?.LogInformation($"PersistentDataCacheService.Delete({fileName}");
                var filePath = GetDataFilePath(fileName);

                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }

                // Removing an absent key is harmless, so no check is needed; a failed file delete
                // skips this step and returns false.
                _cache.Remove(fileName);

                return true;
            }
            catch (Exception e)
            {
                _logger?.LogException("PersistentDataCacheService.Delete - unhandled exception occurred", e);
            }

            return false;
        }

        public bool Exists(string fileName)
        {
            try
            {
                _logger?.LogInformation($"PersistentDataCacheService.Exists({fileName})");
                return File.Exists(GetDataFilePath(fileName));
            }
            catch (Exception e)
            {
                _logger?.LogException("PersistentDataCacheService.Read - unhandled exception occurred", e);
            }

            return false;
        }

        /// <summary>
        /// ChangeExtension forces a .json extension, so "orders" and "orders.txt" both map to
        /// orders.json.
        /// </summary>
        private string GetDataFilePath(string fileName) => Path.Combine(DataCachePath, Path.ChangeExtension(fileName, "json"));
        private string DataCachePath
        {
            get
            {
                // Computed on first use, so the store manager's path is read only once per
                // instance.
                if (string.IsNullOrWhiteSpace(_dataCachePath))
                {
                    var path = Path.Combine(_storeManager.ApplicationDataPath, "DataCache");
                    _dataCachePath = Path.GetFullPath(path);
                    // Creates the folder if it is absent and leaves an existing folder as it is.
                    Directory.CreateDirectory(_dataCachePath);
                }
                return _dataCachePath;
            }
        }
    }
}
