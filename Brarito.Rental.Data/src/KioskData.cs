/*
 * Promotes staged kiosk data files to active ones and caches the parsed result in memory. Each
 * staged file is promoted by deleting its active counterpart and moving the staged file onto that
 * path. GetData runs the promotion first. When at least one file moved, it rebuilds the cached
 * KioskDataInstance from both active files and reports the new version timestamp through the
 * kernel service. Otherwise it builds the cache only on the first call. All file paths come from
 * the engine's data path at construction. Failures are logged and turned into false or null
 * results instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.KioskData;

namespace Brarito.Rental.Data
{
    /// <summary>
    /// Staged version controller, this controller
    /// will check to see if there is a staged version
    /// and swap it to the active version.  After doing
    /// this it will cache it in memory.
    /// </summary>
    public class KioskData : IKioskData
    {
        #region Variables

        /// <summary>
        /// Cached result that GetData returns; it stays null until the first load and is replaced
        /// after each successful promotion.
        /// </summary>
        private IKioskDataInstance _instance;
        /// <summary>
        /// May be null, in which case SendStatistic returns without reporting.
        /// </summary>
        private IKernelService _kernelService;
        private string _runningPath;
        private string _dataPath;

        /// <summary>
        /// All four paths sit in the engine data path; a staged file existing there means new data
        /// is waiting to be promoted.
        /// </summary>
        private readonly string _versionsStagedPath;
        private readonly string _versionsActivePath;
        private const string VersionsStagedName = "KioskDataVersions.staged";
        private const string VersionsActiveName = "KioskDataVersions.active";

        private readonly string _collectionsStagedPath;
        private readonly string _collectionsActivePath;
        private const string CollectionsStagedName = "KioskDataCollections.staged";
        private const string CollectionsActiveName = "KioskDataCollections.active";

        #endregion

        public string DataPath
        {
            get { return _dataPath; }
        }

        public string RunningPath
        {
            get { return _runningPath; }
        }

        /// <summary>
        /// Reads both paths from IEngineApplication through the service locator, so that service
        /// must be registered before this object is built.
        /// </summary>
        public KioskData(IKernelService kernelService)
        {
            _kernelService = kernelService;
            var engineApplication = ServiceLocator.Instance.GetService<IEngineApplication>();
            _runningPath = engineApplication.RunningPath;
            _dataPath = engineApplication.DataPath;

            _versionsStagedPath = Path.Combine(_dataPath, VersionsStagedName);
            _versionsActivePath = Path.Combine(_dataPath, VersionsActiveName);
            
            _collectionsStagedPath = Path.Combine(_dataPath, CollectionsStagedName);
            _collectionsActivePath = Path.Combine(_dataPath, CollectionsActiveName);
        }

        /// <summary>
        /// Returns true if either staged file exists, so one file can be promoted without the
        /// other.
        /// </summary>
        public bool HasStaged()
        {
            if (File.Exists(_versionsStagedPath)) return true;
            if (File.Exists(_collectionsStagedPath)) return true;
            return false;
        }

        /// <summary>
        /// Swaps the staged version to the active version
        /// </summary>
        public IKioskDataInstance GetData()
        {
            try
            {
                // Reloads even when a cached instance exists, because the active files just
                // changed underneath it.
                if (Activate())
                {
                    LoadInstance();
                    SendStatistic();
                }

                // With nothing staged, only the first call reads the files; LoadInstance always
                // assigns a non-null instance, so later calls return the cache.
                if (_instance == null)
                {
                    LoadInstance();
                }

                return _instance;
            }
            catch (Exception e)
            {
                LogHelper.Instance.Log("KioskData.GetData - Unhandled exception occurred", e);
                return null;
            }
        }

        private void SendStatistic()
        {
            try
            {
                if (_kernelService == null) return;

                // Fallback used when there is no version timestamp, so the statistic always
                // carries a date.
                var timestamp = _instance?.VersionTimeStamp ?? new DateTime(2000, 1, 1);

                LogHelper.Instance.Log("KioskData.SendStatistic - Sending KioskData new version: {0}.", timestamp.ToString("yyyy/MM/dd HH:mm:ss"));

                // Sends the class name and the timestamp, in the same format as the log line
                // above, as arguments of a script call; errors are only logged, so GetData
                // continues.
                _kernelService.ExecuteChunk($"kernel.healthsvcs_enqueuestatistic('{nameof(KioskData)}','{timestamp:yyyy/MM/dd HH:mm:ss}')");
            }
            catch (Exception e)
            {
                LogHelper.Instance.Log("KioskData.SendStatistic - Unhandled exception occurred", e);
            }
        }

        /// <summary>
        /// Copy data files from staged to active.
        /// </summary>
        private bool Activate()
        {
            var activated = false;

            if (!HasStaged()) return false;

            try
            {
                // Uses |= rather than || so the collections file is still promoted after the
                // versions file succeeds; short-circuiting would skip it.
                activated |= Activate(_versionsStagedPath, _versionsActivePath);
                activated |= Activate(_collectionsStagedPath, _collectionsActivePath);
                return activated;
            }
            catch (Exception e)
            {
                LogHelper.Instance.Log("KioskData.Activate - Unhandled exception occurred", e);
                return false;
            }
        }

        /// <summary>
        /// Copy data file from staged to active.
        /// </summary>
        private bool Activate(string stagedPath, string activePath)
        {
            // A missing staged file counts as not activated rather than as an error.
            if (!File.Exists(stagedPath)) return false;

            try
            {
                // File.Move throws when the destination exists, hence the delete first; if the
                // move then fails, the active file is absent and its loader logs and returns null.
                if (File.Exists(activePath))
                {
                    File.Delete(activePath);
                }

                File.Move(stagedPath, activePath);

                LogHelper.Instance.Log("KioskData.Activate - Activated {0} to {1}", stagedPath, activePath);
                return true;
            }
            catch (Exception e)
            {
                LogHelper.Instance.Log("KioskData.Activate - Unhandled exception occurred", e);
                return false;
            }
        }

        private void LoadInstance()
        {
            var kioskVersionData = LoadKioskVersionData();
            var collections = LoadKioskCollectionData();

            LogHelper.Instance.Log("KioskData.LoadInstance - loading kioskdata version file.");
            LogHelper.Instance.Log("KioskData.LoadInstance - loading kioskdata collection file.");
         
            // Starts empty and is filled from whatever parsed, so a missing or unparseable file
            // leaves only that part empty.
            var instance = new KioskDataInstance();
            if (kioskVersionData != null)
            {
                instance.VersionTimeStamp = kioskVersionData.Version;
                LogHelper.Instance.Log(kioskVersionData.ToJson());
            }
            else
            {
                LogHelper.Instance.Log("version is null");
            }

            if (collections != null)
            {
                LogHelper.Instance.Log(collections.ToJson());
                // Sort order follows file order: the first collection gets 0, the second 1, and so
                // on, since the lambda increments the captured counter once per collection.
                var sortOrder = 0;
                collections.ForEach(c =>
                {
                    var col =
                        new Collection
                        {
                            Id = c.Id,
                            Name = c.Name,
                            SortOrder = sortOrder++,
                            EffectiveStartDate = c.EffectiveStartDate,
                            EffectiveEndDate = c.EffectiveEndDate,
                            IsTop20 = c.IsTop20,
                            LegalInfo = c.LegalInfo
                        };
                    // A collection whose Titles is null still gets added, with no titles.
                    c.Titles?.ForEach(title =>
                    {
                        col.Titles.Add(title);
                    });
                    instance.Collections.Add(col);
                });
            }
            else
            {
                LogHelper.Instance.Log("collections is null");
            }
            // Assigned only after building, so an exception partway through leaves the previous
            // cached instance in place and reaches GetData's catch.
            _instance = instance;
        }

        private List<KioskCollectionData> LoadKioskCollectionData()
        {
            try
            {
                // A missing or unreadable file is logged and yields null, which LoadInstance
                // treats as an empty section.
                var data = File.ReadAllBytes(_collectionsActivePath);
                // ASCII decoding turns any byte above 127 into '?', so the file content is
                // expected to be plain ASCII.
                var s = Encoding.ASCII.GetString(data);

                var list = s.ToObject<List<KioskCollectionData>>();
                return list;
            }
            catch (Exception e)
            {
                LogHelper.Instance.Log("KioskData.LoadKioskCollectionData - Unhandled exception occurred", e);
                return null;
            }
        }

        private KioskVersionData LoadKioskVersionData()
        {
            try
            {
                var data = File.ReadAllBytes(_versionsActivePath);
                var s = Encoding.ASCII.GetString(data);

                var versionData = s.ToObject<KioskVersionData>();
                return versionData;
            }
            catch (Exception e)
            {
                LogHelper.Instance.Log("KioskData.LoadKioskVersionData - Unhandled exception occurred", e);
                return null;
            }
        }
    }

    /// <summary>
    /// Shape of the versions file: a single timestamp that becomes the instance's VersionTimeStamp.
    /// </summary>
    public class KioskVersionData
    {
        public DateTime Version { get; set; }
    }

    /// <summary>
    /// One entry per collection in the collections file; every field except Titles is copied one to
    /// one into a Collection, and the Titles values are added as they are.
    /// </summary>
    public class KioskCollectionData
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public long[] Titles { get; set; }
        public DateTime? EffectiveStartDate { get; set; }
        public DateTime? EffectiveEndDate { get; set; }
        public string LegalInfo { get; set; }
        public bool IsTop20 { get; set; }
    }

}
