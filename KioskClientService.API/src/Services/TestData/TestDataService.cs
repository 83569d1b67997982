/*
 * Stores test data as string key-value pairs grouped by category. Each category is kept in an
 * in-memory cache shared by the whole process and saved as one JSON file under the store's data
 * path. Reads and writes run only while configuration enables test data; otherwise the response is
 * marked failed with an error code. The first read of a category loads its file into the cache. A
 * write updates the cached dictionary under that category's semaphore and then rewrites the whole
 * file. File and JSON failures are logged and recorded on the response rather than thrown.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using KioskClientService.API.App;
using KioskClientService.API.Services.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using KioskClientService.API.Services.Subscription;

namespace KioskClientService.API.Services.TestData
{
    public class TestDataService : ITestDataService
    {
        private class Constants
        {
            /// <summary>
            /// Code and message pairs added to a response's Errors list, one pair for each failure
            /// the service records instead of throwing.
            /// </summary>
            public class Errors
            {
                public const string ConfigNotEnabledCode = "100";
                public const string ConfigNotEnabledMessage = "Test data configuration is not enabled.";
                public const string TestDataFileWriteErrorCode = "200";
                public const string TestDataFileWriteErrorMessage = "Unable to write test data to file.";
                public const string TestDataFileReadErrorCode = "300";
                public const string TestDataFileReadErrorMessage = "Unable to read test data to file.";
                public const string TestDataFileDeserializationErrorCode = "400";
                public const string TestDataFileDeserializationErrorMessage = "Unable to deserialize test data from file.";
                public const string ActionIsNullCode = "500";
                public const string ActionIsNullMessage = "IsEnabledAction can not be null.";
            }
        }

        /// <summary>
        /// One cached category: its key-value pairs plus a semaphore with one slot. Writes hold the
        /// semaphore, so two writers cannot interleave a dictionary update and a file rewrite;
        /// reads do not take it.
        /// </summary>
        private class TestDataCategory
        {
            public TestDataCategory()
            {
                SemaphoreSlim = new SemaphoreSlim(1,1);
                KeyValuePairs = new ConcurrentDictionary<string, string>();
            }
            public SemaphoreSlim SemaphoreSlim { get; }
            public ConcurrentDictionary<string, string> KeyValuePairs { get; }
        }

        public TestDataService(ILogger<TestDataService> logger, IOptionsSnapshotKioskConfiguration optionsSnapshotKioskConfiguration, IStoreService storeService)
        {
            _logger = logger;
            _kioskConfiguration = optionsSnapshotKioskConfiguration;
            _storeService = storeService;
        }

        /// <summary>
        /// Static, so every instance of the service shares this cache for the life of the process.
        /// Category names are matched case-sensitively by the default comparer, and entries are
        /// created on the first file load or the first write.
        /// </summary>
        private static ConcurrentDictionary<string, TestDataCategory> _dataValues = new ConcurrentDictionary<string, TestDataCategory>();
        
        /// <summary>
        /// Each helper keeps this service and its fixed names; the helper caches no values itself.
        /// </summary>
        public ITestDataHelper GetTestDataHelper(string category, string liveCallPropertyName)
        {
            return new TestDataHelper(this, category, liveCallPropertyName);
        }
        
        /// <summary>
        /// A missing configuration or TestData section counts as disabled. Unlike reads and writes,
        /// this call never marks the response failed. The flag is read inside Task.Run, so the
        /// response time includes that thread-pool round trip.
        /// </summary>
        public async Task<IsTestDataEnabledResponse> GetIsTestDataEnabledAsync()
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            
            var result = new IsTestDataEnabledResponse();

            await Task.Run(() => result.IsTestDataEnabled = _kioskConfiguration?.TestData?.TestDataEnabled ?? false);

            result.ResponseTime = GetStopwatchMilliseconds(stopwatch);

            return result;
        }

        /// <summary>
        /// Sets one property, or removes it when propertyValue is null, and then rewrites the
        /// category's file from the cached dictionary. When neither a cache entry nor a file
        /// exists, an empty category is created, so the first write starts a new file.
        /// </summary>
        public async Task<WriteTestDataResponse> WriteTestDataValueAsync(string category, string propertyName, string propertyValue)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            var result = new WriteTestDataResponse();

            await VerifyTestDataConfigIsEnabledAsync(result, async () =>
            {
                var testDataCategory = await GetOrReadCategoryTestDataFromFileAsync(category, result);

                if (testDataCategory == null)
                {
                    testDataCategory = GetCategoryValues(category);
                }

                // Acquired only after the category is resolved. Because it is released in finally,
                // an exception from serializing or logging cannot leave the category locked.
                await testDataCategory.SemaphoreSlim.WaitAsync();

                try
                {
                    _logger.LogInformation($"TestDataService writing to category {category} property name {propertyName}");

                    // If propertyValue is null it will flow through to this spot and remove it
                    // from the concurent dictionary.
                    if (propertyValue != null)
                    {
                        testDataCategory.KeyValuePairs[propertyName] = propertyValue;
                    }
                    else
                    {
                        testDataCategory.KeyValuePairs.TryRemove(propertyName, out var removeValue);
                    }
                    
                    // The whole dictionary is serialized, not only the changed key. For example,
                    // writing Price=5 to a category that holds Name=A produces a file with both
                    // keys.
                    var jsonString = JsonConvert.SerializeObject(testDataCategory.KeyValuePairs,
                        Formatting.Indented,
                        new JsonSerializerSettings
                        {
                            NullValueHandling = NullValueHandling.Ignore
                        });

                    try
                    {
                        // A StreamWriter opened on a path overwrites any existing file, and the
                        // using block closes it before the semaphore is released.
                        using (StreamWriter outputFile = new StreamWriter(GetCategoryFileName(category)))
                        {
                            await outputFile.WriteAsync(jsonString);
                        }
                    }
                    catch (Exception e)
                    {
                        _logger.LogError(e, $"TestDataService.WriteTestDataValueAsync failed to write category {category} property name {propertyName} to file {GetCategoryFileName(category)}");
                        // The cached change stays in place even though the file was not written,
                        // so later reads in this process still see it.
                        result.Success = false;
                        result.Errors.Add(new Error()
                        {
                            Code = Constants.Errors.TestDataFileWriteErrorCode,
                            Message = Constants.Errors.TestDataFileWriteErrorMessage
                        });
                    }
                }
                finally
                {
                    testDataCategory.SemaphoreSlim.Release();
                }
            });
            
            result.ResponseTime = GetStopwatchMilliseconds(stopwatch);
            
            return result;
        }

        /// <summary>
        /// PropertyValue stays null when test data is disabled, when the category has neither a
        /// cache entry nor a file, or when the key is absent. Only Success and Errors tell these
        /// cases apart; an absent key still counts as a success.
        /// </summary>
        public async Task<ReadTestDataResponse> ReadTestDataValueAsync(string category, string propertyName)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            
            var result = new ReadTestDataResponse();

            await VerifyTestDataConfigIsEnabledAsync(result, async () =>
            {
                var testDataCategory = await GetOrReadCategoryTestDataFromFileAsync(category, result);
          
                if (testDataCategory != null && testDataCategory.KeyValuePairs.TryGetValue(propertyName, out var value))
                {
                    result.PropertyValue = value;
                }
            });

            result.ResponseTime = GetStopwatchMilliseconds(stopwatch);
            
            return result;
        }
        /// <summary>
        /// Returns the cached category without touching the file when one exists. Otherwise, if the
        /// file exists, it reads and deserializes the file into a new cache entry. It returns null
        /// when neither exists, or when reading (code 300) or parsing (code 400) fails, and those
        /// two failures also mark the response failed. Once a category is cached its file is never
        /// read again, so edits made directly to the file go unseen for the rest of the process.
        /// </summary>
        private async Task<TestDataCategory> GetOrReadCategoryTestDataFromFileAsync(string category, BaseResponse result)
        {
            TestDataCategory testDataCategory; 
            
            // If it is not in the working cache, and a json file for it exists then read it into the working cache.
            if (!_dataValues.TryGetValue(category, out testDataCategory) && File.Exists(GetCategoryFileName(category)))
            {
                try
                {
                    using (StreamReader streamReader = File.OpenText(GetCategoryFileName(category)))
                    {
                        string jsonString = await streamReader.ReadToEndAsync();

                        try
                        {
                            var jsonList = JsonConvert.DeserializeObject<ConcurrentDictionary<string, string >>(jsonString);
                            // GetOrAdd is used because another caller may load the same category
                            // at the same time; both callers then copy the file's values into one
                            // shared entry.
                            testDataCategory = GetCategoryValues(category);
                            
                            // A file holding JSON null deserializes to null, which leaves an empty
                            // category cached.
                            if (jsonList != null && testDataCategory?.KeyValuePairs != null)
                            {
                                foreach (var keyvaluePair in jsonList)
                                {
                                    testDataCategory.KeyValuePairs[keyvaluePair.Key] = keyvaluePair.Value;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            result.Errors.Add(new Error()
                            {
                                Code = Constants.Errors.TestDataFileDeserializationErrorCode,
                                Message = Constants.Errors.TestDataFileDeserializationErrorMessage
                            });
                            result.Success = false;
                            _logger.LogError(e, $"TestDataService.ReadTestDataValueAsync failed to deserialize category {category} data from file {GetCategoryFileName(category)}");
                        }
                    }
                }
                catch (Exception e)
                {
                    result.Errors.Add(new Error()
                    {
                        Code = Constants.Errors.TestDataFileReadErrorCode,
                        Message = Constants.Errors.TestDataFileReadErrorMessage
                    });
                    result.Success = false;
                    _logger.LogError(e, $"TestDataService.ReadTestDataValueAsync failed to read category {category} data from file {GetCategoryFileName(category)}");
                }
            }

            return testDataCategory;
        }

        /// <summary>
        /// Runs the action only when configuration enables test data. If test data is disabled
        /// (code 100) or the action is null (code 500), the action is skipped and the response is
        /// marked failed. Exceptions thrown by the action are not caught here.
        /// </summary>
        private async Task VerifyTestDataConfigIsEnabledAsync(BaseResponse response, Func<Task> isEnabledAction)
        {
            if (_kioskConfiguration?.TestData?.TestDataEnabled ?? false)
            {
                if (isEnabledAction != null)
                {
                    await isEnabledAction();
                }
                else
                {
                    response.Success = false;
                    response.Errors.Add(new Error()
                    {
                        Code = Constants.Errors.ActionIsNullCode,
                        Message = Constants.Errors.ActionIsNullMessage
                    });
                    _logger.LogError("TestDataService: isEnabledAction can not be null.");
                }
            }
            else
            {
                response.Success = false;
                response.Errors.Add(new Error()
                {
                    Code = Constants.Errors.ConfigNotEnabledCode,
                    Message = Constants.Errors.ConfigNotEnabledMessage
                });
                _logger.LogError("TestDataService: test data configuration is not enabled.");
            }
        }

        /// <summary>
        /// Convert.ToInt32 rounds to the nearest whole millisecond with ties to even, so 12.6 ms
        /// gives 13 and 12.5 ms gives 12. An elapsed time beyond the int range throws
        /// OverflowException, which is reported here as 0.
        /// </summary>
        private  int GetStopwatchMilliseconds(Stopwatch stopwatch)
        {
            try
            {
                return Convert.ToInt32(stopwatch.Elapsed.TotalMilliseconds);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns the shared cache entry for the category, creating an empty one when none exists.
        /// Under contention GetOrAdd can run the factory more than once, so the log line may
        /// repeat, but only one entry is kept.
        /// </summary>
        private TestDataCategory GetCategoryValues(string category)
        {
            return _dataValues.GetOrAdd(category, cat =>
            {
                _logger.LogInformation($"TestDataService.GetCategoryValues: added cache for category {category}");
                return new TestDataCategory();
            });
        }

        /// <summary>
        /// The category becomes the file name with its extension replaced by json: "orders" gives
        /// orders.json, and "orders.v1" also gives orders.json.
        /// </summary>
        private string GetCategoryFileName(string category)
        {
            return Path.Combine(TestDataPath, Path.ChangeExtension(category, "json"));
        }

        /// <summary>
        /// Resolves the absolute test folder under the store's data path and creates it.
        /// CreateDirectory does nothing when the folder already exists.
        /// </summary>
        private string TestDataPath
        {
            get
            {
                // Only does it once so no locking required
                if (String.IsNullOrWhiteSpace(_testDataPath))
                {
                    var path = Path.Combine(_storeService.DataPath,"Data\\Test");
                    _testDataPath = Path.GetFullPath(path);
                    Directory.CreateDirectory(_testDataPath);
                }

                return _testDataPath;
            }
        }
        
        /// <summary>
        /// Absolute test folder path, filled on the first access to TestDataPath.
        /// </summary>
        private string _testDataPath;
        private readonly ILogger _logger;
        private IKioskConfiguration _kioskConfiguration;
        private IStoreService _storeService;
    }
}
