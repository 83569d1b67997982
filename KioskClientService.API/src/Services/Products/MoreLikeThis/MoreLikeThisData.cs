/*
 * Stores the more-like-this map and its next full-refresh time in a JSON file under the store's
 * data path. GetFileContent loads it and records the file's expire time in a field. RefreshAll and
 * RefreshAllWithCurrentExpireTime both rewrite the whole file through RefreshFile, which also
 * updates that field. FileContentExpireTime lets the service decide between a full refresh and
 * adding only missing items.
 */
using KioskClientService.API.App;
using KioskClientService.API.Services.App;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;

namespace KioskClientService.API.Services.Products.MoreLikeThis
{
    // This file holds the titles for which we already call PRAPI.
    public class MoreLikeThisData : IMoreLikeThisData
    {
        private readonly IStoreService _store;
        private readonly ILogger<MoreLikeThisData> _logger;
        private readonly string _dataDirectory;
        private readonly string _moreLikeThisDataFilePath;
        private object _lockObj;
        /// <summary>
        /// Reads the in-memory field, which GetFileContent and RefreshFile keep current.
        /// </summary>
        public DateTime FileContentExpireTime => _fileContentExpireTime;

        // This must be set to a past time in order to capture errors in GetFileContent function.
        private DateTime _fileContentExpireTime = DateTime.Today.AddDays(-1);

        public MoreLikeThisData(IStoreService store, ILogger<MoreLikeThisData> logger)
        {
            _store = store;
            _logger = logger;
            // The file ends up at <DataPath>/Data/MoreLikeThisData.json, with the final part
            // joined using a backslash.
            _dataDirectory = Path.GetFullPath(Path.Combine(_store.DataPath, "Data"));
            _moreLikeThisDataFilePath =  _dataDirectory + "\\MoreLikeThisData.json";
            // Serialises the delete-and-write sequence in RefreshFile across threads.
            _lockObj = new object();
        }

        /// <summary>
        /// The default result has yesterday's expire time and empty items. A missing file or any
        /// read or parse failure returns that default, so the caller sees an expired cache and does
        /// a full refresh.
        /// </summary>
        public MoreLikeThisDataFileContent GetFileContent()
        {
            MoreLikeThisDataFileContent moreLikeThisDataFileContent = new MoreLikeThisDataFileContent()
            {
                ExpireTime = _fileContentExpireTime,
                Items = new ConcurrentDictionary<long, List<long>>()
            };

            try
            {
                if (!File.Exists(_moreLikeThisDataFilePath))
                {
                    // Only creates the folder. The file itself is first written by RefreshFile.
                    Directory.CreateDirectory(_dataDirectory);
                }
                else
                {
                    MoreLikeThisDataFileContent fileContent = JsonConvert.DeserializeObject<MoreLikeThisDataFileContent>(File.ReadAllText(_moreLikeThisDataFilePath));
                    // Updates both the returned object and the field, so FileContentExpireTime
                    // matches the file that was read.
                    moreLikeThisDataFileContent.ExpireTime = _fileContentExpireTime = fileContent.ExpireTime;
                    moreLikeThisDataFileContent.Items = fileContent.Items;
                }
            }
            catch (Exception exception)
            {
                _logger.LogErrorWithSource(exception, $"Error occured while getting MoreLikeThisData file content", nameof(GetFileContent));
            }

            return moreLikeThisDataFileContent;
        }

        /// <summary>
        /// Used for a full refresh. The caller passes the new expire date, for example today plus
        /// the configured refresh frequency in days.
        /// </summary>
        public void RefreshAll(ConcurrentDictionary<long, List<long>> moreLikeThisTitleMapping, DateTime nextFullRefreshDate)
        {
            MoreLikeThisDataFileContent moreLikeThisDataFileContent = new MoreLikeThisDataFileContent()
            {
                ExpireTime = nextFullRefreshDate,
                Items = moreLikeThisTitleMapping,
            };

            RefreshFile(moreLikeThisDataFileContent);
        }

        /// <summary>
        /// Used when only missing items were added, so the full-refresh schedule does not move.
        /// </summary>
        public void RefreshAllWithCurrentExpireTime(ConcurrentDictionary<long, List<long>> moreLikeThisTitleMapping)
        {
            MoreLikeThisDataFileContent moreLikeThisDataFileContent = new MoreLikeThisDataFileContent()
            {
                ExpireTime = this.FileContentExpireTime,
                Items = moreLikeThisTitleMapping,
            };

            RefreshFile(moreLikeThisDataFileContent);
        }

        // Logic to replace the MLT file with the updated values.
        private void RefreshFile(MoreLikeThisDataFileContent fileModel)
        {
            try
            {
                // The file is deleted before it is rewritten. If the write throws after the
                // delete, no file remains, and the next GetFileContent returns the empty default.
                lock (_lockObj)
                {
                    if (File.Exists(_moreLikeThisDataFilePath))
                    {
                        _logger.LogInfoWithSource($"Deleting MoreLikeThisData file", nameof(RefreshFile));
                        File.Delete(_moreLikeThisDataFilePath);
                        _logger.LogInfoWithSource($"Deleted MoreLikeThisData file successfully", nameof(RefreshFile));
                    }

                    _logger.LogInfoWithSource($"Writing refreshed data into MoreLikeThisData file", nameof(RefreshFile));
                    File.WriteAllText(_moreLikeThisDataFilePath, fileModel.ToJsonIndented());
                    _logger.LogInfoWithSource($"Successfully wrote refreshed data into MoreLikeThisData file.", nameof(RefreshFile));

                    // Set only after the write succeeds. On an exception the old expire time stays
                    // in force.
                    _fileContentExpireTime = fileModel.ExpireTime;
                }
            }
            catch (Exception exception)
            {
                _logger.LogErrorWithSource(exception, $"Exception occured while refreshing MoreLikeThisData file", nameof(RefreshFile));
            }
        }
    }

    // This class defines the structure of our morelikethis data file.
    // It contains the expire date from when we should do a full refresh by calling ProductReelsApi bulkMoreLikeThis.
    // And also it contains the current MoreLikeThis items.
    public class MoreLikeThisDataFileContent
    {
        public DateTime ExpireTime { get; set; }

        /// <summary>
        /// Keyed by product group id, and each value lists related product group ids.
        /// </summary>
        public ConcurrentDictionary<long, List<long>> Items { get; set; }
    }
}
