/*
 * Reads a blocklist database file kept in the application's data folder, first promoting any
 * staged copy to be the active file. Each of the three public methods calls CheckForStagedFile
 * first. That method swaps in the staged file, reloads the cached version timestamp and, when a
 * kernel service was supplied, reports that timestamp as a statistic. Queries open a new VistaDB
 * provider on the active file, run one select, and close it in a finally block. Errors are logged
 * and turned into an empty list or null instead of being thrown.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using Brarito.Core;

namespace Brarito.Rental.Data
{
    public class BlockListData : IBlockListData
    {
        private IKernelService _kernelService;
        private string _runningPath;
        private string _dataPath;
        private string _blockListStagedPath;
        private string _blockListActivePath;
        private const string BlockListFileStagedName = "BlockList.staged";
        private const string BlockListFileActiveName = "BlockList.active";

        /// <summary>
        /// Cached generated_on timestamp. Null means unknown or unreadable, and GetVersion only
        /// re-queries while it is null.
        /// </summary>
        private DateTime? _version;
        private VistaDBDatabaseProvider _database;
        public BlockListData(IKernelService kernelService)
        {
            _kernelService = kernelService;
            // Paths come from the located application, not from kernelService. kernelService may
            // be null, and then only the version statistic is skipped.
            IEngineApplication app = Core.ServiceLocator.Instance.GetService<IEngineApplication>();
            _runningPath = app.RunningPath;
            _dataPath = app.DataPath;
            _blockListStagedPath = Path.Combine(_dataPath, BlockListFileStagedName);
            _blockListActivePath = Path.Combine(_dataPath, BlockListFileActiveName);
        }

        public string DataPath => _dataPath;
        public string RunningPath => _runningPath;

        public IEnumerable<BlackList> GetBlackList(string pattern1, string pattern2)
        {
            try
            {
                // Promotion runs before the existence check, so a file that so far exists only as
                // staged is still found.
                CheckForStagedFile();
                if (!File.Exists(_blockListActivePath))
                {
                    LogHelper.Instance.Log("BlockList at path: {0} does not exist.", _blockListActivePath);
                    return new List<BlackList>();
                }
                OpenData();
                // Both patterns go into one IN list against pattern_hash. A value like a'b becomes
                // the literal 'a''b', and a null pattern becomes an empty literal.
                string query = $"select b.* from BlockList b where b.pattern_hash in ('{EscapeSql(pattern1)}','{EscapeSql(pattern2)}')";
                DataTable data = _database.GetSqlData(query);
                return ConvertFromDataTable(data);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("BlockListService.GetBlackList: An unhandled exception occurred.", ex);
            }
            finally
            {
                CloseData();
            }
            // Reached only after the catch has logged an exception.
            return new List<BlackList>();
        }

        private static string EscapeSql(string value)
        {
            // Doubles each single quote, and returns null unchanged.
            return value?.Replace("'", "''");
        }
        
        public DateTime? GetVersion()
        {
            try
            {
                CheckForStagedFile();
                if (!_version.HasValue)
                {
                    UpdateVersion();
                }
                return _version;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("BlockListService.GetVersion: An unhandled exception occurred.", ex);
            }
            finally
            {
                // UpdateVersion has already closed the provider; CloseData accepts a null
                // provider, so this call only logs.
                CloseData();
            }

            return null;
        }

        public void CheckForNewFile()
        {
            try
            {
                // Lets callers promote a staged file without querying; delete or move failures are
                // logged rather than thrown.
                CheckForStagedFile();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("BlockListService.CheckForNewFile: An unhandled exception occurred.", ex);
            }
        }

        private void UpdateVersion()
        {
            try
            {
                // Cleared first, so a missing file, a missing row or an unparsable value all leave
                // the version null.
                _version = null;
                if (!File.Exists(_blockListActivePath))
                {
                    LogHelper.Instance.Log("BlockList at path: {0} does not exist.", _blockListActivePath);
                    return;
                }
                OpenData();
                string query = $"select v.* from Version v where v.[Key] ='{"generated_on"}'";
                DataTable data = _database.GetSqlData(query);

                if (data.Rows.Count == 0)
                {
                    return;
                }

                DateTime result;

                // The text must match the 14-digit year-to-second layout exactly under the
                // invariant culture; anything else leaves the version null.
                if (DateTime.TryParseExact(Convert.ToString(data.Rows[0]["Value"]), "yyyyMMddHHmmss", DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out result))
                {
                    _version = result;
                }
                return;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("BlockListService.GetVersion: An unhandled exception occurred.", ex);
                return;
            }
            finally
            {
                CloseData();
            }
        }

        private void CheckForStagedFile()
        {
            if (File.Exists(_blockListStagedPath))
            {
                if (File.Exists(_blockListActivePath))
                {
                    // File.Move throws when the destination exists, so the old active file is
                    // removed first.
                    File.Delete(_blockListActivePath);
                }
                File.Move(_blockListStagedPath, _blockListActivePath);
                UpdateVersion();
                // The statistic is sent only when the new file yielded a parsed version and a
                // kernel service exists.
                if (_version.HasValue && _kernelService != null)
                {
                    _kernelService.ExecuteChunk($"kernel.healthsvcs_enqueuestatistic('{"OfflineBlocklistData"}','{_version.Value.ToString("yyyy/MM/dd HH:mm:ss")}')");
                }
            }
        }

        /// <summary>
        /// Maps each row by case-sensitive column name, using couter as the position matching the
        /// column loop. DBNull cells leave the property at its default, and unrecognised columns
        /// are ignored. For example, blocklist_type_id 2 becomes BlacklistTypeID cast from 2.
        /// </summary>
        private List<BlackList> ConvertFromDataTable(DataTable data)
        {
            List<BlackList> results = new List<BlackList>();
            foreach(DataRow row in data.Rows)
            {
                BlackList item = new BlackList();
                var couter = 0;
                foreach (DataColumn column in data.Columns)
                {
                    if (!DBNull.Value.Equals(row[couter]))
                    {
                        if (column.ColumnName.Equals("Key"))
                        {
                            item.Key = Convert.ToString(row[couter]);
                        }
                        else if (column.ColumnName.Equals("pattern_hash"))
                        {
                            item.PatternHash = Convert.ToString(row[couter]);
                        }
                        else if (column.ColumnName.Equals("blocklist_type_id"))
                        {
                            item.BlacklistTypeID = (BlackListType)Convert.ToInt32(row[couter]);
                        }
                        else if (column.ColumnName.Equals("value"))
                        {
                            item.Value = Convert.ToString(row[couter]);
                        }
                    }
                    // Advances for every column, null or not, so the index stays aligned with the
                    // column being checked.
                    couter++;
                }
                results.Add(item);
            }
            return results;
        }

        private void OpenData()
        {
            LogHelper.Instance.Log("BlockListService.OpenData().  Opening profile - {0}", _blockListActivePath);
            // A new provider is created on each call and overwrites the field, so every OpenData
            // must be paired with CloseData.
            _database = new VistaDBDatabaseProvider("BlockList", _blockListActivePath);
            _database.Open();
        }

        private void CloseData()
        {
            if (_database != null)
            {
                _database.Dispose();
                // Cleared so a later CloseData skips disposal and the next OpenData starts from
                // nothing.
                _database = null;
            }
            LogHelper.Instance.Log("BlockListService.CloseData()");
        }
    }
}
