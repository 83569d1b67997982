/*
 * Stores typed data as indented JSON files in a DataCache folder under the store's data path, each
 * wrapped with its type name and modification time. Read can also keep results in an in-memory
 * cache keyed by file name, consulting and filling it only when asked. Write and Delete drop the
 * cached entry afterwards, so the next cached read goes back to disk. Each public method logs and
 * swallows exceptions, reporting failure as null or false.
 */
using Microsoft.Extensions.Logging;
using Serilog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

using KioskClientService.API.App;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace KioskClientService.API.Services.App
{
    public class PersistentDataCacheService : IPersistentDataCacheService
    {
        private ILogger<PersistentDataCacheService> _logger;
        private IStoreService _storeService;
        private string _dataCachePath;

        /// <summary>
        /// Keys are the file names exactly as passed, so settings and settings.json address one
        /// file but two cache entries.
        /// </summary>
        private ConcurrentDictionary<string, object> _cache = new ConcurrentDictionary<string, object>();

        public PersistentDataCacheService(ILogger<PersistentDataCacheService> logger, IStoreService storeService)
        {
            _logger = logger;
            _storeService = storeService;
        }

        public async Task<PersistentDataWrapper<T>> Read<T>(string fileName, bool useCache = false, bool log = true) where T : IPersistentData
        {
            try
            {
                if (log)
                {
                    _logger?.LogDebugWithSource($"Read({fileName},useCache={useCache})");
                }

                PersistentDataWrapper<T> data = null;

                // A stored null does not count as a hit, so a file that was missing is checked
                // again on each cached read.
                if (useCache == true && _cache.TryGetValue(fileName, out object cachedValue) && cachedValue != null)
                {
                    if (log)
                    {
                        _logger?.LogDebugWithSource("Found cached value for file: " + fileName);
                    }

                    // Every cached reader gets the same object instance. A wrapper stored under
                    // another T comes back as null through the as cast.
                    return cachedValue as PersistentDataWrapper<T>;
                }

                var fileFullPath = GetDataFilePath(fileName);

                if (File.Exists(fileFullPath))
                {
                    var fileContents = await File.ReadAllTextAsync(fileFullPath);
                    // A missing file leaves data null, which is returned and, on a cached read,
                    // stored.
                    data = JsonConvert.DeserializeObject<PersistentDataWrapper<T>>(fileContents);
                }


                if (useCache == true)
                {
                    _cache[fileName] = data;
                }

                return data;
            }
            catch (Exception exc)
            {
                _logger?.LogErrorWithSource(exc, "unhandled exception occurred");
                return null;
            }
        }

        public async Task<bool> Write<T>(T data, string fileName) where T : IPersistentData
        {
            try
            {
                _logger?.LogDebugWithSource("Write(" + fileName + ")");
                var wrapper = new PersistentDataWrapper<T>
                {
                    Data = data,
                    Modified = DateTime.Now,
                    DataType = typeof(T).FullName
                };

                // Null properties are left out of the file, so they read back as defaults.
                var json = JsonConvert.SerializeObject(wrapper, Formatting.Indented, new JsonSerializerSettings()
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    Converters = new System.Collections.Generic.List<JsonConverter>()
                    {
                        new StringEnumConverter() //this will force enums to be written as text.
                    }
                });

                await File.WriteAllTextAsync(GetDataFilePath(fileName), json);
                // Clearing after the write, rather than caching the new value, makes the next
                // cached Read reload what is now on disk.
                ClearCache(fileName);
                return true;
            }
            catch (Exception exc)
            {
                _logger?.LogErrorWithSource(exc, "Exception while writing to " + fileName);
                return false;
            }
        }

        public bool Delete(string fileName)
        {
            try
            {
                _logger?.LogDebugWithSource("Delete(" + fileName + ")");
                var file = GetDataFilePath(fileName);

                // A missing file is not an error: Delete still clears the cache and returns true.
                if (File.Exists(file))
                {
                    File.Delete(file);
                }

                ClearCache(fileName);
                return true;
            }
            catch (Exception exc)
            {
                _logger?.LogErrorWithSource(exc, "unhandled exception occurred");
                return false;
            }
        }

        private void ClearCache(string fileName)
        {
            if (_cache.ContainsKey(fileName))
            {
                _logger?.LogDebugWithSource("Clearing cached value " + fileName);
                _cache.TryRemove(fileName, out object removed);
            }
        }

        private string GetDataFilePath(string fileName)
        {
            // ChangeExtension replaces any extension, so both settings and settings.txt map to
            // settings.json in the cache folder.
            return Path.Combine(DataCachePath, Path.ChangeExtension(fileName, "json"));
        }

        private string DataCachePath
        {
            get
            {
                // Resolved and created on first use rather than in the constructor; after that the
                // stored full path is reused.
                if (string.IsNullOrWhiteSpace(_dataCachePath))
                {
                    var path = Path.Combine(_storeService.DataPath, "DataCache");
                    _dataCachePath = Path.GetFullPath(path);
                    Directory.CreateDirectory(_dataCachePath);
                }

                return _dataCachePath;
            }
        }
    }

    /// <summary>
    /// Envelope written around each stored object; Read does not check DataType against T.
    /// </summary>
    public class PersistentDataWrapper<T> where T : IPersistentData
    {
        public string DataType { get; set; }
        public DateTime Modified { get; set; }
        public T Data { get; set; }
    }
}
