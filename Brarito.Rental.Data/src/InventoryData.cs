/*
 * Tracks each barcode's inventory status by combining three sources: a rapid-status catalog file,
 * an archive of per-barcode records, and, when merch-order thinning is on, merchandizing orders
 * fetched from the kiosk client service. New rapid-status and inventory-action files arrive as
 * staged files. Whenever a public method finds one, it renames it to active and reloads it, so
 * Initialize must run first to load the state that later lookups and CheckForNewFiles refresh. In
 * merch-order mode, the chosen thin and rebalance barcodes are overlaid onto the catalog, saved as
 * JSON next to the other data files, and later reported through the queue service. Every public
 * method other than the constructor and the two report methods runs under one write lock with a
 * timeout, and logs and falls back to a default result when the lock or a step fails.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.ProductLookupCatalog;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Cache;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.KioskClientService;
using Brarito.Rental.Model.KioskClientService.Inventory;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Services.Configuration;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Inventory = Brarito.KioskEngine.ComponentModel.Inventory;

namespace Brarito.Rental.Data
{
    /// <summary>
    /// Implements IInventoryData. Its private helpers assume the caller already holds _lock, and
    /// none of them takes it again.
    /// </summary>
    public class InventoryData : IInventoryData
    {
        #region member variables

        /// <summary>
        /// Used only to enqueue a statistic when an inventory-action file is activated. A null
        /// value is tolerated and simply skips that statistic.
        /// </summary>
        IKernelHelperService _kernelHelperService;
        string _runningPath;
        string _dataPath;
        /// <summary>
        /// Path where a new rapid-status file is dropped. CheckForRapidStatusStagedFile moves it
        /// onto _rapidStatusActivePath, replacing whatever was there.
        /// </summary>
        string _rapidStatusStagedPath;
        /// <summary>
        /// The only rapid-status path that is actually loaded into _plcModel.
        /// </summary>
        string _rapidStatusActivePath;
        /// <summary>
        /// Archive opened on every archive lookup and by the count, origin and created-on getters.
        /// It is never written here.
        /// </summary>
        string _inventoryDataPath;
        const string InventoryDataName = "inventory.data";
        const string RapidStatusStagedName = "RapidStatus.data";
        const string RapidStatusActiveName = "RapidStatus.active";
        /// <summary>
        /// Staged and active inventory-action paths. They are only used when
        /// UseMerchOrdersForThinning is off.
        /// </summary>
        string _inventoryActionStagedPath;
        string _inventoryActionActivePath;
        const string InventoryActionStagedName = "InventoryAction.data";
        const string InventoryActionActiveName = "InventoryAction.active";
        /// <summary>
        /// Holds the serialized _inventoryDataJsonFile. It is read once by LoadInventoryData and
        /// rewritten by WriteInventoryData after every change.
        /// </summary>
        string _inventoryDataJsonPath;
        const string InventoryDataJsonName = "InventoryData.json"; //contains a JSON object for holding the LastCompletedDate & LastRunThinJobDate data
        /// <summary>
        /// Snapshot of the last non-empty order list received. On startup it is reloaded into
        /// _merchOrders so RebalanceIn orders survive a restart.
        /// </summary>
        string _merchOrdersJsonPath;
        const string MerchOrdersJsonName = "MerchOrders.json"; //contains a list of current merch orders
        /// <summary>
        /// Persisted copy of _merchOrderBarcodes, including each entry's WasSent flag, so barcodes
        /// already reported are not reported again after a restart.
        /// </summary>
        string _thinBarcodesJsonPath;
        const string _thinBarcodesJsonName = "ThinBarcodes.json";

        /// <summary>
        /// In merch mode this is rebuilt from RebalanceIn orders. Otherwise it is deserialized from
        /// the active inventory-action file. It stays null until one of those loads succeeds.
        /// </summary>
        InventoryActionFile _inventoryActionFile;
        /// <summary>
        /// Rapid-status catalog keyed by barcode. It is null when no active file exists or the file
        /// failed to load. In merch mode its thin, rebalance and return entries are replaced by the
        /// merch-order overlay.
        /// </summary>
        ProductLookupCatalogModel _plcModel;
        /// <summary>
        /// In-memory copy of InventoryData.json. It is created on demand by the setters and by the
        /// merch-order fetch, and reset to null if a load or write fails.
        /// </summary>
        InventoryDataJsonFile _inventoryDataJsonFile;
        /// <summary>
        /// Barcodes chosen for thin or rebalance orders, keyed by barcode. Keys are unique because
        /// thin picks are excluded from rebalance picks, and each pick list skips duplicates.
        /// </summary>
        Dictionary<string, MerchOrderBarcode> _merchOrderBarcodes;
        List<MerchandizingOrder> _merchOrders;
        /// <summary>
        /// Local last-write times captured when the matching active file last loaded successfully.
        /// Both are cleared at the start of every reload.
        /// </summary>
        DateTime? _inventoryActionModificationTime;
        DateTime? _rapidStatusModificationTime;
        /// <summary>
        /// UTC date of the last successful order fetch. It limits fetching to once per UTC day and
        /// is restored from the JSON file at startup.
        /// </summary>
        DateTime? _lastMerchOrderDate;
        /// <summary>
        /// NoRecursion means a public method must never call another public method while holding
        /// the lock, because the second call would throw instead of re-entering. Internal work
        /// therefore goes through the private helpers.
        /// </summary>
        ReaderWriterLockSlim _lock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
        /// <summary>
        /// Milliseconds each public method waits for the write lock before logging and giving up.
        /// For example, a caller blocked for more than 3 seconds behind a slow Initialize gets null
        /// or zero back.
        /// </summary>
        int _lockTimeout = 3000;
        #endregion

        /// <summary>
        /// Only resolves paths; no file is touched until Initialize runs. All data files live
        /// directly under the application's DataPath.
        /// </summary>
        public InventoryData(IKernelHelperService kernelHelperService)
        {
            _kernelHelperService = kernelHelperService;
            var app = ServiceLocator.Instance.GetService<IEngineApplication>();
            _runningPath = app.RunningPath;
            _dataPath = app.DataPath;
            _rapidStatusStagedPath = System.IO.Path.Combine(_dataPath, RapidStatusStagedName);
            _rapidStatusActivePath = System.IO.Path.Combine(_dataPath, RapidStatusActiveName);
            _inventoryActionStagedPath = System.IO.Path.Combine(_dataPath, InventoryActionStagedName);
            _inventoryActionActivePath = System.IO.Path.Combine(_dataPath, InventoryActionActiveName);
            _inventoryDataJsonPath = System.IO.Path.Combine(_dataPath, InventoryDataJsonName);
            _inventoryDataPath = System.IO.Path.Combine(_dataPath, InventoryDataName);
            _thinBarcodesJsonPath = System.IO.Path.Combine(_dataPath, _thinBarcodesJsonName);
            _merchOrdersJsonPath = System.IO.Path.Combine(_dataPath, MerchOrdersJsonName);
        }

        /// <summary>
        /// Loads everything from disk. Order matters: the JSON file comes first because its
        /// LastCompletedDate and LastMerchOrderDate are read later, and the catalog is loaded
        /// before the merch overlay is merged into it.
        /// </summary>
        public void Initialize()
        {
            // If the lock times out, nothing is loaded and every later lookup sees empty state
            // until a staged file or new orders arrive.
            if (!_lock.TryEnterWriteLock(_lockTimeout))
            {
                LogHelper.Instance.LogError("InventoryData.Initialize", "TryEnterWriteLock timeout expired prior to acquiring the lock.");
                return;
            }

            try
            {
                LoadInventoryData();
                LoadRapidStatus();
                if (Configuration.Instance.UseMerchOrdersForThinning)
                {
                    // The orders must be assigned before the action file is built, because
                    // LoadInventoryActionFileFromMercOrders reads _merchOrders. The barcode
                    // overlay is reloaded from disk rather than recomputed, which keeps the
                    // WasSent flags.
                    _merchOrders = LoadMerchOrderData();
                    _inventoryActionFile = LoadInventoryActionFileFromMercOrders(_inventoryDataJsonFile?.LastCompletedDate);
                    _merchOrderBarcodes = LoadMerchOrderBarcodeData();
                    MergeMerchOrdersWithRapidStatus();
                }
                else
                {
                    LoadInventoryAction();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("InventoryData.Initialize - An unhandled exception occurred.", ex);
            }
            finally
            {
                // Reached only when the lock was acquired, because the timeout path returns before
                // the try block.
                _lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Polling entry point. The out flag is true when a staged rapid-status file was activated
        /// or new merch orders arrived. Inventory-action activation in non-merch mode is not
        /// reported through it.
        /// </summary>
        public void CheckForNewFiles(out bool rapidStatusChanged)
        {
            // Set before the lock attempt so that a timeout reports "no change".
            rapidStatusChanged = false;
            if (!_lock.TryEnterWriteLock(_lockTimeout))
            {
                LogHelper.Instance.LogError("InventoryData.CheckForNewFile", "TryEnterWriteLock timeout expired prior to acquiring the lock.");
                return;
            }

            try
            {
                rapidStatusChanged = CheckForRapidStatusStagedFile();

                if (Configuration.Instance.UseMerchOrdersForThinning)
                {
                    // The two results are OR-ed together so that either source triggers one merge.
                    // A freshly loaded catalog has lost the overlay, and new orders bring a new
                    // overlay.
                    rapidStatusChanged |= CheckForNewMerchandizingOrders();
                    if (rapidStatusChanged)
                        MergeMerchOrdersWithRapidStatus();
                }
                else
                {
                    CheckForInventoryActionStagedFile();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("InventoryData.CheckForNewFile - An unhandled exception occurred.", ex);
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Opens the archive on each call. Any failure, including a missing file, is logged and
        /// reported as 0.
        /// </summary>
        public long GetInventoryDataCount()
        {
            long inventoryDataCount = 0;

            if (!_lock.TryEnterWriteLock(_lockTimeout))
            {
                LogHelper.Instance.LogError("InventoryData.GetInventoryDataCount", "TryEnterWriteLock timeout expired prior to acquiring the lock.");
                return inventoryDataCount;
            }

            try
            {
                using (Archive file = Archive.Open(_inventoryDataPath))
                {
                    inventoryDataCount = file.Count;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("InventoryData.GetInventoryDataCount - An unhandled exception occurred.", ex);
            }
            finally
            {
                _lock.ExitWriteLock();
            }

            return inventoryDataCount;
        }

        /// <summary>
        /// Returns null when the lock times out or the archive cannot be opened or read.
        /// </summary>
        public string GetInventoryDataMachineOrigin()
        {
            string machineOrigin = null;

            if (!_lock.TryEnterWriteLock(_lockTimeout))
            {
                LogHelper.Instance.LogError("InventoryData.GetInventoryDataMachineOrigin", "TryEnterWriteLock timeout expired prior to acquiring the lock.");
                return machineOrigin;
            }

            try
            {
                using (Archive file = Archive.Open(_inventoryDataPath))
                {
                    machineOrigin = file.GetOriginMachine();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("InventoryData.GetInventoryDataMachineOrigin - An unhandled exception occurred.", ex);
            }
            finally
            {
                _lock.ExitWriteLock();
            }

            return machineOrigin;
        }

        /// <summary>
        /// Same pattern as the origin getter, returning the archive's created-on text, or null on
        /// failure.
        /// </summary>
        public string GetInventoryDataCreatedOn()
        {
            string createdOn = null;

            if (!_lock.TryEnterWriteLock(_lockTimeout))
            {
                LogHelper.Instance.LogError("InventoryData.GetInventoryDataGeneratedOn", "TryEnterWriteLock timeout expired prior to acquiring the lock.");
                return createdOn;
            }

            try
            {
                using (Archive file = Archive.Open(_inventoryDataPath))
                {
                    createdOn = file.GetCreatedOn();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("InventoryData.GetInventoryDataGeneratedOn - An unhandled exception occurred.", ex);
            }
            finally
            {
                _lock.ExitWriteLock();
            }

            return createdOn;
        }


        /// <summary>
        /// Single-barcode form of GetInventories. It also activates a staged rapid-status file
        /// first, and returns null when the barcode is in neither the catalog nor the archive.
        /// </summary>
        public Inventory GetInventory(string barcode)
        {
            Inventory inventory = null;
            if (!_lock.TryEnterWriteLock(_lockTimeout))
            {
                LogHelper.Instance.LogError("InventoryData.GetInventory", "TryEnterWriteLock timeout expired prior to acquiring the lock.");
                return inventory;
            }

            try
            {
                var lookupList = new List<string>() { barcode };
                var inventories = GetInventoriesAlreadyLocked(lookupList);

                inventories.TryGetValue(barcode, out inventory);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("InventoryData.GetInventory - An unhandled exception occurred.", ex);
            }
            finally
            {
                _lock.ExitWriteLock();
            }

            return inventory;
        }

        /// <summary>
        /// Returns null on a lock timeout or exception, but an empty dictionary when the lookup
        /// succeeds without matches. Callers can therefore tell a failure from a miss.
        /// </summary>
        public Dictionary<string, Inventory> GetInventories(List<string> barcodes)
        {
            Dictionary<string, Inventory> inventories = null;


            if (!_lock.TryEnterWriteLock(_lockTimeout))
            {
                LogHelper.Instance.LogError("InventoryData.GetInventories", "TryEnterWriteLock timeout expired prior to acquiring the lock.");
                return inventories;
            }

            try
            {
                inventories = GetInventoriesAlreadyLocked(barcodes);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("InventoryData.GetInventories - An unhandled exception occurred.", ex);
            }
            finally
            {
                _lock.ExitWriteLock();
            }

            return inventories;
        }

        /// <summary>
        /// Activates any staged rapid-status file and re-applies the merch overlay before the
        /// lookup, so results never come from a catalog that has just been swapped but not
        /// overlaid.
        /// </summary>
        private Dictionary<string, Inventory> GetInventoriesAlreadyLocked(List<string> barcodes)
        {
            if (CheckForRapidStatusStagedFile())
            {
                MergeMerchOrdersWithRapidStatus();
            }

            return GetInventoriesInternal(barcodes);
        }


        /// <summary>
        /// The catalog wins over the archive. Barcodes found in _plcModel are taken from it, and
        /// only the misses are looked up in the archive. For example, with inputs A and B where
        /// only A is in the catalog, A comes from the catalog and B from the archive if present.
        /// Barcodes found in neither are left out of the result.
        /// </summary>
        private Dictionary<string, Inventory> GetInventoriesInternal(List<string> barcodes)
        {
            List<string> notInPlc = new List<string>();
            Dictionary<string, Inventory> results = new Dictionary<string, Inventory>();
            if (_plcModel != null)
            {
                foreach (var b in barcodes)
                {
                    _plcModel.Barcodes.TryGetValue(b, out Inventory i);
                    if (i != null)
                    {
                        results[b] = i;
                    }
                    else
                    {
                        notInPlc.Add(b);
                    }
                }
            }
            else
            {
                // With no catalog loaded, every barcode is resolved from the archive alone.
                notInPlc.AddRange(barcodes);
            }

            if (notInPlc.Count > 0)
            {
                var inventoryList = GetInventoriesFromInventoryDataFile(notInPlc);
                foreach (var i in inventoryList)
                {
                    results[i.Key] = i.Value;
                }
            }

            return results;
        }

        /// <summary>
        /// Builds new Inventory objects from archive entries, passing each status through
        /// CheckForOverrideThinningStatus. A missing archive file yields an empty dictionary.
        /// </summary>
        private Dictionary<string, Inventory> GetInventoriesFromInventoryDataFile(List<string> barcodes)
        {
            Dictionary<string, Inventory> results = new Dictionary<string, Inventory>();
            if (File.Exists(_inventoryDataPath))
            {
                using (Archive file = Archive.Open(_inventoryDataPath))
                {
                    foreach (string barcode in barcodes)
                    {
                        var archiveEntry = file.Find(barcode);
                        if (archiveEntry != null)
                        {
                            var inventory = new Inventory() { Barcode = barcode, Code = CheckForOverrideThinningStatus(archiveEntry.Code), TitleId = archiveEntry.TitleId, TotalRentalCount = archiveEntry.TotalRentalCount };
                            results[barcode] = inventory;
                        }
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// In merch mode, thin, return and rebalance statuses stored in the archive are downgraded
        /// to Good, so only merch-order selection can mark a barcode for removal. For example, an
        /// archive entry with Thin reads back as Good while the flag is on, and as Thin when it is
        /// off.
        /// </summary>
        private InventoryStatusCode CheckForOverrideThinningStatus(InventoryStatusCode code)
        {
            if (Configuration.Instance.UseMerchOrdersForThinning && (code == InventoryStatusCode.Thin || code == InventoryStatusCode.Return || code == InventoryStatusCode.Rebalance))
            {
                return InventoryStatusCode.Good;
            }
            return code;
        }

        /// <summary>
        /// Looks only in the catalog, with no archive fallback. It returns null when the catalog is
        /// unloaded, the barcode is absent, or the lock times out.
        /// </summary>
        public Inventory GetRapidStatus(string barcode)
        {
            if (!_lock.TryEnterWriteLock(_lockTimeout))
            {
                LogHelper.Instance.LogError("InventoryData.GetRapidStatus", "TryEnterWriteLock timeout expired prior to acquiring the lock.");
                return null;
            }

            try
            {
                if (CheckForRapidStatusStagedFile())
                {
                    MergeMerchOrdersWithRapidStatus();
                }

                if (_plcModel == null)
                    return null;

                return _plcModel.Barcodes.TryGetValue(barcode, out Inventory i) ? i : null;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("InventoryData.GetRapidStatus - An unhandled exception occurred.", ex);
            }
            finally
            {
                _lock.ExitWriteLock();
            }
            return null;
        }

        /// <summary>
        /// Returns the catalog instance held in _plcModel itself, after activating any staged file
        /// and re-applying the overlay. Later merges and reloads therefore act on or replace that
        /// same object.
        /// </summary>
        public ProductLookupCatalogModel GetRapidStatus()
        {
            if (!_lock.TryEnterWriteLock(_lockTimeout))
            {
                LogHelper.Instance.LogError("InventoryData.GetRapidStatus", "TryEnterWriteLock timeout expired prior to acquiring the lock.");
                return null;
            }

            try
            {
                if (CheckForRapidStatusStagedFile())
                {
                    MergeMerchOrdersWithRapidStatus();
                }

                return _plcModel;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("InventoryData.GetRapidStatus - An unhandled exception occurred.", ex);
            }
            finally
            {
                _lock.ExitWriteLock();
            }
            return null;
        }

        /// <summary>
        /// In merch mode the file returned is the one built from orders, and staged action files
        /// are ignored. Otherwise a staged file is activated first.
        /// </summary>
        public InventoryActionFile GetInventoryActionFile()
        {
            InventoryActionFile inventoryActionFile = null;
            if (!_lock.TryEnterWriteLock(_lockTimeout))
            {
                LogHelper.Instance.LogError("InventoryData.GetInventoryActionData", "TryEnterWriteLock timeout expired prior to acquiring the lock.");
                return inventoryActionFile;
            }

            try
            {
                if (!Configuration.Instance.UseMerchOrdersForThinning)
                    CheckForInventoryActionStagedFile();
                return _inventoryActionFile;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("InventoryData.GetInventoryActionData - An unhandled exception occurred.", ex);
            }
            finally
            {
                _lock.ExitWriteLock();
            }

            return inventoryActionFile;
        }

        /// <summary>
        /// Returns null when the JSON file was never loaded or created, or when the lock times out.
        /// </summary>
        public DateTime? GetLastCompletedDate()
        {
            DateTime? lastCompletedDate = null;

            if (!_lock.TryEnterWriteLock(_lockTimeout))
            {
                LogHelper.Instance.LogError("InventoryData.GetLastCompletedDate", "TryEnterWriteLock timeout expired prior to acquiring the lock.");
                return lastCompletedDate;
            }

            try
            {
                lastCompletedDate = _inventoryDataJsonFile?.LastCompletedDate;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("InventoryData.GetInventoryActionData - An unhandled exception occurred.", ex);
            }
            finally
            {
                _lock.ExitWriteLock();
            }

            return lastCompletedDate;
        }

        public DateTime? GetLastRunThinJobDate()
        {
            DateTime? lastRunThinJobDate = null;

            if (!_lock.TryEnterWriteLock(_lockTimeout))
            {
                LogHelper.Instance.LogError("InventoryData.GetLastRunThinJobDate", "TryEnterWriteLock timeout expired prior to acquiring the lock.");
                return lastRunThinJobDate;
            }

            try
            {
                lastRunThinJobDate = _inventoryDataJsonFile?.LastRunThinJobDate;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("InventoryData.GetLastRunThinJobDate - An unhandled exception occurred.", ex);
            }
            finally
            {
                _lock.ExitWriteLock();
            }

            return lastRunThinJobDate;
        }

        /// <summary>
        /// Creates the JSON holder if it is missing and persists it immediately. On Initialize in
        /// merch mode this value becomes the CompletedDate of the action file built from orders.
        /// </summary>
        public void SetLastCompletedDate(DateTime dt)
        {
            if (!_lock.TryEnterWriteLock(_lockTimeout))
            {
                LogHelper.Instance.LogError("InventoryData.SetLastCompletedDate", "TryEnterWriteLock timeout expired prior to acquiring the lock.");
                return;
            }

            try
            {
                if (_inventoryDataJsonFile == null)
                    _inventoryDataJsonFile = new InventoryDataJsonFile();
                _inventoryDataJsonFile.LastCompletedDate = dt;
                WriteInventoryData();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("InventoryData.SetLastCompletedDate - An unhandled exception occurred.", ex);
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Persists at once, like SetLastCompletedDate. If the write fails, WriteInventoryData
        /// drops the in-memory holder, so the new value is lost too.
        /// </summary>
        public void SetLastRunThinJobDate(DateTime dt)
        {
            if (!_lock.TryEnterWriteLock(_lockTimeout))
            {
                LogHelper.Instance.LogError("InventoryData.SetLastRunThinJobDate", "TryEnterWriteLock timeout expired prior to acquiring the lock.");
                return;
            }

            try
            {
                if (_inventoryDataJsonFile == null)
                    _inventoryDataJsonFile = new InventoryDataJsonFile();
                _inventoryDataJsonFile.LastRunThinJobDate = dt;
                WriteInventoryData();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("InventoryData.SetLastRunThinJobDate - An unhandled exception occurred.", ex);
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }


        /// <summary>
        /// Set only by LoadInventoryAction, so in merch mode it stays null.
        /// </summary>
        public DateTime? GetInventoryActionModificationTime()
        {
            DateTime? inventoryActionModificationTime = null;

            if (!_lock.TryEnterWriteLock(_lockTimeout))
            {
                LogHelper.Instance.LogError("InventoryData.GetInventoryActionModificationTime", "TryEnterWriteLock timeout expired prior to acquiring the lock.");
                return inventoryActionModificationTime;
            }

            try
            {
                inventoryActionModificationTime = _inventoryActionModificationTime;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("InventoryData.GetInventoryActionModificationTime - An unhandled exception occurred.", ex);
            }
            finally
            {
                _lock.ExitWriteLock();
            }

            return inventoryActionModificationTime;
        }

        /// <summary>
        /// Null until an active rapid-status file loads successfully. It is updated on each
        /// activation of a staged file.
        /// </summary>
        public DateTime? GetRapidStatusModificationTime()
        {
            DateTime? rapidStatusModificationTime = null;

            if (!_lock.TryEnterWriteLock(_lockTimeout))
            {
                LogHelper.Instance.LogError("InventoryData.GetRapidStatusModificationTime", "TryEnterWriteLock timeout expired prior to acquiring the lock.");
                return rapidStatusModificationTime;
            }

            try
            {
                rapidStatusModificationTime = _rapidStatusModificationTime;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("InventoryData.GetRapidStatusModificationTime - An unhandled exception occurred.", ex);
            }
            finally
            {
                _lock.ExitWriteLock();
            }

            return rapidStatusModificationTime;
        }

        /// <summary>
        /// Sends a status update only for overlay barcodes not yet marked sent. It marks them sent
        /// and saves the overlay, so a repeat call or a restart does not send the same barcode
        /// twice.
        /// </summary>
        public void ReportMerchandizedBarcodes()
        {
            if (Configuration.Instance.UseMerchOrdersForThinning)
            {
                LogHelper.Instance.Log($"InventoryData.ReportMerchandizedBarcodes called with {_merchOrderBarcodes?.Count ?? 0} barcodes from merchandizing orders.");
                if (_merchOrderBarcodes != null && _merchOrderBarcodes.Count > 0)
                {
                    var statusUpdates = new List<MerchStatusUpdate>();
                    // WasSent is set while the update is being built. If enqueueing then throws,
                    // the flags are already set in memory but not yet written to disk.
                    foreach (var b in _merchOrderBarcodes.Where(x => !x.Value.WasSent))
                    {
                        statusUpdates.Add(new MerchStatusUpdate()
                        {
                            Barcode = b.Key,
                            MerchandStatus = 2,
                            ThinReasonCode = ConvertToThinReasonCode(b.Value.Code),
                            ThinDateUTC = DateTime.UtcNow,
                            UpdateDateTimeUTC = DateTime.UtcNow
                        });
                        b.Value.WasSent = true;
                    }

                    if (statusUpdates.Count > 0)
                    {
                        var queueService = ServiceLocator.Instance.GetService<IQueueService>();
                        // The first argument and the status numbers are passed through exactly as
                        // written. The update list holds one entry per newly reported barcode.
                        queueService.Enqueue(105, "UpdateMerchandizingStatus", statusUpdates);

                        // Written only when something was queued, so the saved WasSent flags match
                        // what was enqueued.
                        WriteMerchOrderBarcodeData();
                    }
                }
            }
        }


        /// <summary>
        /// Queues a status-1 update with no reason code or thin date for each barcode given.
        /// Nothing is stored locally, and duplicates in the input are sent as they are.
        /// </summary>
        public void ReportUnmerchandizedBarcodes(List<string> barcodesToReport)
        {
            if (Configuration.Instance.UseMerchOrdersForThinning)
            {
                LogHelper.Instance.Log($"InventoryService.ReportUnmerchandizedBarcodes called with {barcodesToReport?.Count ?? 0} barcodes.");
                if (barcodesToReport != null && barcodesToReport.Count > 0)
                {
                    var statusUpdates = new List<MerchStatusUpdate>();
                    foreach (string barcode in barcodesToReport)
                    {
                        statusUpdates.Add(new MerchStatusUpdate()
                        {
                            Barcode = barcode,
                            MerchandStatus = 1,
                            ThinReasonCode = null,
                            ThinDateUTC = null,
                            UpdateDateTimeUTC = DateTime.UtcNow
                        });
                    }
                    var queueService = ServiceLocator.Instance.GetService<IQueueService>();
                    queueService.Enqueue(105, "UpdateMerchandizingStatus", statusUpdates);
                }
            }
        }

        /// <summary>
        /// Rebalance maps to 1 and Thin maps to 5. Every other code, including Return, yields a
        /// null reason code.
        /// </summary>
        private long? ConvertToThinReasonCode(InventoryStatusCode code)
        {
            switch (code)
            {
                case InventoryStatusCode.Rebalance:
                    return 1;
                case InventoryStatusCode.Thin:
                    return 5;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Caller must hold _lock. The old active file is deleted first because File.Move does not
        /// overwrite an existing destination. Returns true whenever a staged file was moved, even
        /// if the reload then failed and left _plcModel null.
        /// </summary>
        private bool CheckForRapidStatusStagedFile()
        {
            if (File.Exists(_rapidStatusStagedPath))
            {
                LogHelper.Instance.Log("InventoryData.CheckForRapidStatusStagedFile - found staged rapid status file, activating.");
                if (File.Exists(_rapidStatusActivePath))
                    File.Delete(_rapidStatusActivePath);
                File.Move(_rapidStatusStagedPath, _rapidStatusActivePath);
                LoadRapidStatus();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same staged-to-active swap as for rapid status. It reports the new file's UTC write time
        /// as a statistic when a kernel helper is available.
        /// </summary>
        private void CheckForInventoryActionStagedFile()
        {
            if (File.Exists(_inventoryActionStagedPath))
            {
                LogHelper.Instance.Log("InventoryData.CheckForInventoryActionStagedFile - found staged inventory action file, activating.");
                if (File.Exists(_inventoryActionActivePath))
                    File.Delete(_inventoryActionActivePath);
                File.Move(_inventoryActionStagedPath, _inventoryActionActivePath);
                LoadInventoryAction();

                if (_kernelHelperService != null)
                    _kernelHelperService.EnqueueStatistic("InventoryActionData", File.GetLastWriteTimeUtc(_inventoryActionActivePath).ToString("yyyy/MM/dd HH:mm:ss"));
            }
        }

        /// <summary>
        /// Fetches orders at most once per UTC day, and only inside the configured time window. For
        /// example, with a window from 02:00 to 04:00, a poll at 03:00 on a day with no fetch yet
        /// calls the service, while a poll at 05:00 waits for the next day's window.
        /// </summary>
        private bool CheckForNewMerchandizingOrders()
        {
            bool merchOrdersChanged = false;
            var kioskClientService = ServiceLocator.Instance.GetService<IKioskClientService>();
            DateTime dtToday = DateTime.Now.Date;
            if (!_lastMerchOrderDate.HasValue || _lastMerchOrderDate < DateTime.UtcNow.Date)
            {
                //attempt to get new orders; if successful, use those
                if (DateTime.Now > dtToday + Configuration.Instance.ThinJobRangeStart && DateTime.Now < dtToday + Configuration.Instance.ThinJobRangeEnd)
                {
                    var merchOrdersResponse = kioskClientService.Inventory.GetCurrentMerchandizingOrders();
                    if (merchOrdersResponse != null && merchOrdersResponse.Success)
                    {
                        LogHelper.Instance.Log($"InventoryData.CheckForNewMerchandizingOrders - retrieved new merch orders. {merchOrdersResponse.MerchandizingOrders?.Count ?? 0} orders received.");
                        // The day counts as fetched on any successful response, even one with zero
                        // orders. An empty result keeps the previous orders and overlay until the
                        // next day.
                        _lastMerchOrderDate = DateTime.UtcNow.Date;
                        if (_inventoryDataJsonFile == null)
                            _inventoryDataJsonFile = new InventoryDataJsonFile();
                        _inventoryDataJsonFile.LastMerchOrderDate = _lastMerchOrderDate;
                        // A null order list makes this comparison false, so it is treated like an
                        // empty one.
                        if (merchOrdersResponse.MerchandizingOrders?.Count > 0)
                        {
                            merchOrdersChanged = true;
                            _merchOrders = merchOrdersResponse.MerchandizingOrders;
                            _inventoryDataJsonFile.LastMerchOrdersReceivedDate = DateTime.Now;
                            // The overlay selection, both JSON snapshots and the updated dates are
                            // all rebuilt here. The caller must then merge the overlay into the
                            // catalog, as CheckForNewFiles does.
                            _inventoryActionFile = LoadInventoryActionFileFromMercOrders(DateTime.Now);
                            SetMerchandizingBarcodes(merchOrdersResponse.MerchandizingOrders);
                            WriteMerchOrderBarcodeData();
                            WriteMerchOrderData(_merchOrders);
                            WriteInventoryData();
                        }
                    }
                }
            }
            return merchOrdersChanged;
        }

        /// <summary>
        /// Picks barcodes for thin orders first, then for rebalance orders, and never assigns the
        /// same barcode to both. It ends by replacing _merchOrderBarcodes wholesale.
        /// </summary>
        private void SetMerchandizingBarcodes(List<MerchandizingOrder> merchandizingOrders)
        {
            // Removing stale thin, rebalance and return entries first means those barcodes are
            // looked up again from the archive, where the merch-mode override reads them as Good.
            RemoveOldThinAndRebalanceFromPlc();

            // get list of barcodes in the PLC that do not need rebalance or thin
            var currentBarcodes = _plcModel?.Barcodes.Values.Where(b => b.Code != InventoryStatusCode.Return && b.Code != InventoryStatusCode.Rebalance && b.Code != InventoryStatusCode.Thin && b.Code != InventoryStatusCode.Good).Select(b => b.Barcode).ToList() ?? new List<string>();

            // get list of thins 
            var thinOrders = merchandizingOrders.Where(o => o.MerchandizingOrderType == MerchandizingOrderType.Thin).ToList();
            // Thin picks prefer the Thin, Return, Rebalance and Good statuses in that order.
            var thinBarcodes = GetBarcodesForMerchOrders(thinOrders, currentBarcodes, new List<InventoryStatusCode>() { InventoryStatusCode.Thin, InventoryStatusCode.Return, InventoryStatusCode.Rebalance, InventoryStatusCode.Good });

            // Thin picks are added to the exclusion list so the rebalance search cannot take them.
            currentBarcodes.AddRange(thinBarcodes.Select(b => b.Barcode).ToList());

            // get list of rebalances
            var rebalanceOrders = merchandizingOrders.Where(o => o.MerchandizingOrderType == MerchandizingOrderType.RebalanceOut).ToList();
            // Rebalance picks use a different priority order: Rebalance, Return, Thin, then Good.
            var rebalanceBarcodes = GetBarcodesForMerchOrders(rebalanceOrders, currentBarcodes, new List<InventoryStatusCode>() { InventoryStatusCode.Rebalance, InventoryStatusCode.Return, InventoryStatusCode.Thin, InventoryStatusCode.Good });


            // set list of changes that should overwrite rapid status
            _merchOrderBarcodes = new Dictionary<string, MerchOrderBarcode>();

            foreach (var thinBarcode in thinBarcodes)
            {
                // Add would throw on a duplicate key. Excluding thin picks from the rebalance
                // search and skipping duplicates within each search keeps the keys unique.
                _merchOrderBarcodes.Add(thinBarcode.Barcode, ConvertToPlcInventory(thinBarcode, InventoryStatusCode.Thin));
            }

            foreach (var rebalanceBarcode in rebalanceBarcodes)
            {
                _merchOrderBarcodes.Add(rebalanceBarcode.Barcode, ConvertToPlcInventory(rebalanceBarcode, InventoryStatusCode.Rebalance));
            }
        }

        /// <summary>
        /// Narrows the long product id to uint for TitleId and starts the entry unsent. The result
        /// can be stored directly in the catalog's barcode dictionary.
        /// </summary>
        private MerchOrderBarcode ConvertToPlcInventory(BarcodeForProductResult barcodeResult, InventoryStatusCode statusCode)
        {
            return new MerchOrderBarcode() { Barcode = barcodeResult.Barcode, TitleId = (uint)barcodeResult.ProductId, Code = statusCode, WasSent = false };
        }


        /// <summary>
        /// For each order, gathers the title's non-reserved barcodes and groups them by status. It
        /// then fills UnitCount by walking statusSearchList in priority order, taking the highest
        /// rental counts first. For example, with UnitCount 3, one Thin barcode with 10 rentals,
        /// and Good barcodes with 8, 5 and 2 rentals, the picks are the Thin one and then Good 8
        /// and Good 5.
        /// </summary>
        private List<BarcodeForProductResult> GetBarcodesForMerchOrders(List<MerchandizingOrder> searchOrders, List<string> excludeBarcodesList, List<InventoryStatusCode> statusSearchList)
        {
            var dataService = ServiceLocator.Instance.GetService<IDataService>();
            List<BarcodeForProductResult> results = new List<BarcodeForProductResult>();
            IKioskProduct kioskProduct = null;

            if (searchOrders != null && searchOrders.Count > 0)
            {
                if (statusSearchList == null)
                {
                    statusSearchList = new List<InventoryStatusCode>() { InventoryStatusCode.Good, InventoryStatusCode.Rebalance, InventoryStatusCode.Return, InventoryStatusCode.Thin };
                }
                LogHelper.Instance.Log("GetBarcodesForMerchOrders Begin.  searching for products: " + string.Join(", ", searchOrders.Select(x => x.TitleId).ToList()));

                foreach (var order in searchOrders)
                {
                    var barcodeCounts = new Dictionary<InventoryStatusCode, List<BarcodeAndTotalRents>>();

                    // The product type check below decides whether a title was found.
                    dataService.GetProduct(order.TitleId, true, out kioskProduct);

                    if (kioskProduct is ITitleProduct titleProduct)
                    {
                        if (titleProduct.BarCodeProducts != null)
                        {
                            // Statuses come from GetInventoriesInternal, so catalog entries
                            // outrank archive records. Barcodes found in neither source are never
                            // candidates.
                            foreach (var barcode in GetInventoriesInternal(titleProduct.BarCodeProducts.Values.Where(b => b.Status != "Reserved").Select(b => b.Barcode).ToList()).Values)
                            {
                                // Skips barcodes already chosen for an earlier order in the same
                                // call, so one barcode fills at most one order.
                                if (!results.Any(x => x.Barcode == barcode.Barcode)) // ignore duplicates
                                {
                                    if (excludeBarcodesList == null || !excludeBarcodesList.Contains(barcode.Barcode))
                                    {
                                        BarcodeAndTotalRents item = new BarcodeAndTotalRents() { Barcode = barcode.Barcode, RentalCount = (int)barcode.TotalRentalCount };
                                        if (!barcodeCounts.Keys.Contains(barcode.Code))
                                        {
                                            barcodeCounts[barcode.Code] = new List<BarcodeAndTotalRents>();
                                        }
                                        barcodeCounts[barcode.Code].Add(item);
                                    }
                                }
                            }

                            // Counts down as barcodes are taken. If it starts at 0, nothing is
                            // selected for the order.
                            int requestedUnitCounts = (int)order.UnitCount;

                            foreach (InventoryStatusCode statusCode in statusSearchList)
                            {
                                if (requestedUnitCounts > 0 && barcodeCounts.ContainsKey(statusCode) && barcodeCounts[statusCode].Count > 0)
                                {
                                    var orderedList = barcodeCounts[statusCode].OrderByDescending(b => b.RentalCount);
                                    foreach (var item in orderedList)
                                    {
                                        var newBarcode = new BarcodeForProductResult() { ProductId = order.TitleId, Barcode = item.Barcode };
                                        results.Add(newBarcode);
                                        requestedUnitCounts--;
                                        // The break only leaves the current status group. The
                                        // requestedUnitCounts > 0 test then stops any later groups
                                        // from adding more.
                                        if (requestedUnitCounts == 0)
                                            break;
                                    }
                                }
                            }

                            // A shortfall is only logged; the order keeps the fewer barcodes that
                            // were found.
                            if (requestedUnitCounts > 0)
                                LogHelper.Instance.Log($">  WARNING: Merchandizing Order for {(order.MerchandizingOrderType)} for title ID {order.TitleId} specified {order.UnitCount} units but only {order.UnitCount - requestedUnitCounts} barcodes found for product id: {order.TitleId}");
                        }
                    }
                    else
                    {
                        LogHelper.Instance.Log($">  Warning: Unable to find title product for title Id: {order.TitleId}");
                    }
                }

                LogHelper.Instance.Log("GetBarcodesForMerchOrders End.");
            }
            return results;
        }

        /// <summary>
        /// Requires a loaded catalog and merch mode. It clears every thin, rebalance and return
        /// entry, then writes each overlay barcode over the catalog, replacing existing keys and
        /// adding missing ones. The catalog's removal statuses therefore come only from the current
        /// overlay.
        /// </summary>
        private void MergeMerchOrdersWithRapidStatus()
        {
            if (Configuration.Instance.UseMerchOrdersForThinning && _plcModel != null)
            {
                RemoveOldThinAndRebalanceFromPlc();

                foreach (KeyValuePair<string, MerchOrderBarcode> kvp in _merchOrderBarcodes)
                {
                    if (_plcModel.Barcodes.ContainsKey(kvp.Key))
                        _plcModel.Barcodes[kvp.Key] = kvp.Value;
                    else
                        _plcModel.Barcodes.Add(kvp.Key, kvp.Value);
                }
            }
        }

        /// <summary>
        /// Orders count as current when none were ever received, or when they were received within
        /// the configured number of days, which defaults to 7 if the configuration service is
        /// unavailable. For example, orders received 8 days ago with a 7-day limit are expired.
        /// </summary>
        private bool MerchandizingOrdersAreNotExpired()
        {
            var configService = ServiceLocator.Instance.GetService<IConfiguration>();
            int expirationDays = configService?.MerchOrderExpirationDays ?? 7;

            // Received dates are stored and compared in local time.
            return _inventoryDataJsonFile?.LastMerchOrdersReceivedDate == null || _inventoryDataJsonFile.LastMerchOrdersReceivedDate > DateTime.Now.AddDays(0 - expirationDays);
        }

        private void RemoveOldThinAndRebalanceFromPlc()
        {
            if (_plcModel == null)
                return;
            var thinAndRebalace = _plcModel.Barcodes.Values.Where(b => b.Code == InventoryStatusCode.Thin || b.Code == InventoryStatusCode.Rebalance || b.Code == InventoryStatusCode.Return).Select(b => b.Barcode).ToList();
            foreach (string barcode in thinAndRebalace)
            {
                _plcModel.Barcodes.Remove(barcode);
            }
        }

        /// <summary>
        /// Builds an action file from the RebalanceIn orders. CompletedDate is formatted as
        /// yyyyMMddHHmmss, or null when no date is given. Expired orders produce an empty rebalance
        /// list and leave FillQty at its default.
        /// </summary>
        private InventoryActionFile LoadInventoryActionFileFromMercOrders(DateTime? lastCompletedDate)
        {
            var inventoryActionFile = new InventoryActionFile() { CompletedDate = lastCompletedDate?.ToString("yyyyMMddHHmmss"), RebalancesIn = new List<RebalancesIn>() };

            if (MerchandizingOrdersAreNotExpired())
            {
                var rebalanceOrders = _merchOrders.Where(o => o.MerchandizingOrderType == MerchandizingOrderType.RebalanceIn).ToList();
                foreach (var order in rebalanceOrders)
                {
                    inventoryActionFile.RebalancesIn.Add(new RebalancesIn() { Id = order.TitleId, Qty = order.UnitCount });
                }
                inventoryActionFile.FillQty = 0;
            }
            return inventoryActionFile;
        }

        /// <summary>
        /// Does nothing when there is no holder. On failure it drops the in-memory holder, so the
        /// getters return null until something recreates it.
        /// </summary>
        private void WriteInventoryData()
        {
            try
            {
                if (_inventoryDataJsonFile == null)
                {
                    LogHelper.Instance.Log("InventoryData.WriteInventoryData - no data to write");
                    return;
                }

                // Written as ASCII bytes, matching how LoadInventoryData decodes the file.
                File.WriteAllBytes(_inventoryDataJsonPath, System.Text.Encoding.ASCII.GetBytes(_inventoryDataJsonFile.ToJson()));
                LogHelper.Instance.Log("InventoryData.WriteInventoryData - Writing {0}.", _inventoryDataJsonFile.ToJson());
            }
            catch (Exception e)
            {
                LogHelper.Instance.LogException($"InventoryData.LoadInventoryData - An unhandled exception occurred", e);
                _inventoryDataJsonFile = null;
            }
        }

        /// <summary>
        /// Failures are only logged. The in-memory overlay stays as it is even if the file was not
        /// updated.
        /// </summary>
        private void WriteMerchOrderBarcodeData()
        {
            try
            {
                if (_merchOrderBarcodes == null)
                {
                    LogHelper.Instance.Log("InventoryData.WriteMerchOrderBarcodeData - no data to write");
                    return;
                }

                File.WriteAllBytes(_thinBarcodesJsonPath, System.Text.Encoding.ASCII.GetBytes(_merchOrderBarcodes.ToJson()));
                LogHelper.Instance.Log("InventoryData.WriteMerchOrderBarcodeData - Writing {0} barcodes.", _merchOrderBarcodes.Count);
            }
            catch (Exception e)
            {
                LogHelper.Instance.LogException($"InventoryData.WriteMerchOrderBarcodeData - An unhandled exception occurred", e);
            }
        }

        /// <summary>
        /// Saves the order list exactly as received. It is called only after a non-empty fetch.
        /// </summary>
        private void WriteMerchOrderData(List<MerchandizingOrder> orders)
        {
            try
            {
                if (orders == null)
                {
                    LogHelper.Instance.Log("InventoryData.WriteMerchOrderData - no data to write");
                    return;
                }

                File.WriteAllBytes(_merchOrdersJsonPath, System.Text.Encoding.ASCII.GetBytes(orders.ToJson()));
                LogHelper.Instance.Log("InventoryData.WriteMerchOrderData - Writing current orders.");
            }
            catch (Exception e)
            {
                LogHelper.Instance.LogException($"InventoryData.WriteMerchOrderData - An unhandled exception occurred", e);
            }
        }

        /// <summary>
        /// Resets the holder first, so a missing or unreadable file leaves it null. A file that
        /// fails to parse is deleted, so the next start does not fail again the same way.
        /// </summary>
        private void LoadInventoryData()
        {
            _inventoryDataJsonFile = null;

            try
            {
                if (!File.Exists(_inventoryDataJsonPath))
                {
                    LogHelper.Instance.Log("InventoryData.LoadInventoryData - InventoryData file ({0}) does not exist", _inventoryDataJsonPath);
                    return;
                }
                byte[] b = File.ReadAllBytes(_inventoryDataJsonPath);

                _inventoryDataJsonFile = System.Text.Encoding.ASCII.GetString(b).ToObject<InventoryDataJsonFile>();
                LogHelper.Instance.Log("InventoryData.LoadInventoryData - InventoryData file contains LastCompletedDate {0}.", _inventoryDataJsonFile.LastCompletedDate);
                // Restoring this date stops a restart from fetching orders a second time on the
                // same UTC day.
                _lastMerchOrderDate = _inventoryDataJsonFile.LastMerchOrderDate;

            }
            catch (Exception e)
            {
                LogHelper.Instance.LogException($"InventoryData.LoadInventoryData - An unhandled exception occurred", e);
                _inventoryDataJsonFile = null;
                SafeDelete(_inventoryDataJsonPath);
            }
        }

        /// <summary>
        /// Always returns a dictionary, which is empty when the file is missing. A file that fails
        /// to parse is deleted and its barcodes are lost.
        /// </summary>
        private Dictionary<string, MerchOrderBarcode> LoadMerchOrderBarcodeData()
        {
            Dictionary<string, MerchOrderBarcode> barcodes = new Dictionary<string, MerchOrderBarcode>();
            try
            {
                if (!File.Exists(_thinBarcodesJsonPath))
                {
                    LogHelper.Instance.Log("InventoryData.LoadMerchOrderBarcodeData - Merchandising Order file ({0}) does not exist", _thinBarcodesJsonPath);
                    return barcodes;
                }
                byte[] b = File.ReadAllBytes(_thinBarcodesJsonPath);

                barcodes = System.Text.Encoding.ASCII.GetString(b).ToObject<Dictionary<string, MerchOrderBarcode>>();
                LogHelper.Instance.Log("InventoryData.LoadMerchOrderBarcodeData - InventoryData file contains {0} barcodes.", barcodes.Count);

            }
            catch (Exception e)
            {
                LogHelper.Instance.LogException($"InventoryData.LoadMerchOrderBarcodeData - An exception occurred", e);
                SafeDelete(_thinBarcodesJsonPath);
            }
            return barcodes;
        }

        /// <summary>
        /// Always returns a list, empty when the file is missing or unreadable. That is why the
        /// RebalanceIn query in LoadInventoryActionFileFromMercOrders has a list to read after
        /// startup.
        /// </summary>
        private List<MerchandizingOrder> LoadMerchOrderData()
        {
            List<MerchandizingOrder> orders = new List<MerchandizingOrder>();

            try
            {
                if (!File.Exists(_merchOrdersJsonPath))
                {
                    LogHelper.Instance.Log("InventoryData.LoadMerchOrderData - Merchandising Order file ({0}) does not exist", _merchOrdersJsonPath);
                    return orders;
                }
                byte[] b = File.ReadAllBytes(_merchOrdersJsonPath);

                orders = System.Text.Encoding.ASCII.GetString(b).ToObject<List<MerchandizingOrder>>();
                LogHelper.Instance.Log("InventoryData.LoadMerchOrderData - Merchandizing Order file contains {0} orders.", orders.Count);

            }
            catch (Exception e)
            {
                LogHelper.Instance.LogException($"InventoryData.LoadMerchOrderData - An exception occurred", e);
                SafeDelete(_merchOrdersJsonPath);
            }
            return orders;
        }

        /// <summary>
        /// Clears the catalog and its time before loading, so a missing or failed file never leaves
        /// the previous catalog in place. A catalog service result of null deletes the active file.
        /// </summary>
        private void LoadRapidStatus()
        {
            try
            {
                _plcModel = null;
                _rapidStatusModificationTime = null;

                if (!File.Exists(_rapidStatusActivePath))
                {
                    LogHelper.Instance.Log("InventoryData.LoadRapidStatus - RapidStatus file ({0}) does not exist", _rapidStatusActivePath);
                    return;
                }

                IProductLookupCatalogService service = ServiceLocator.Instance.GetService<IProductLookupCatalogService>();
                var plcModel = service.GetProductLookupCatalog(_rapidStatusActivePath);
                if (plcModel == null)
                {
                    LogHelper.Instance.LogError("InventoryData.LoadRapidStatus", "An error occurred loading file. Deleting file.");
                    SafeDelete(_rapidStatusActivePath);
                    return;
                }

                _plcModel = plcModel;
                // Local write time of the file just loaded. It is captured only after a successful
                // load.
                _rapidStatusModificationTime = File.GetLastWriteTime(_rapidStatusActivePath);
                LogHelper.Instance.Log("InventoryData.LoadRapidStatus - Rapid status file contains {0} barcodes.", plcModel.Barcodes.Count);

            }
            catch (Exception e)
            {
                LogHelper.Instance.LogException($"InventoryData.LoadRapidStatus - An unhandled exception occurred", e);
            }
        }

        /// <summary>
        /// Same clear-then-load pattern as LoadRapidStatus. A file that cannot be parsed is
        /// deleted, leaving the action file null until a new staged file arrives.
        /// </summary>
        private void LoadInventoryAction()
        {
            _inventoryActionFile = null;
            _inventoryActionModificationTime = null;

            try
            {
                if (!File.Exists(_inventoryActionActivePath))
                {
                    LogHelper.Instance.Log("InventoryData.LoadInventoryAction - InventoryAction file ({0}) does not exist", _inventoryActionActivePath);
                    return;
                }
                byte[] b = File.ReadAllBytes(_inventoryActionActivePath);

                _inventoryActionFile = System.Text.Encoding.ASCII.GetString(b).ToObject<InventoryActionFile>();
                _inventoryActionModificationTime = File.GetLastWriteTime(_inventoryActionActivePath);
                LogHelper.Instance.Log("InventoryData.LoadInventoryAction - InventoryAction file contains {0} rebalance titles, Completed Date {1}, Fill Quantity {2}.", _inventoryActionFile.RebalancesIn.Count, _inventoryActionFile.CompletedDate, _inventoryActionFile.FillQty);
            }
            catch (Exception e)
            {
                LogHelper.Instance.LogException($"InventoryData.LoadInventoryAction - An unhandled exception occurred", e);
                _inventoryActionFile = null;
                SafeDelete(_inventoryActionActivePath);
            }
        }

        /// <summary>
        /// Deletes only if the file exists, and logs rather than throws on failure, so it can be
        /// used inside other catch blocks.
        /// </summary>
        private void SafeDelete(string fileName)
        {
            try
            {
                if (File.Exists(fileName))
                {
                    LogHelper.Instance.Log("InventoryData.SafeDelete - file ({0})", fileName);
                    File.Delete(fileName);
                }
            }
            catch (Exception e)
            {
                LogHelper.Instance.LogException($"InventoryData.SafeDelete - file ({fileName})", e);
            }
        }

        #region Properties
        /// <summary>
        /// Both values are captured once in the constructor and returned without taking the lock.
        /// </summary>
        public string DataPath { get { return _dataPath; } }
        public string RunningPath { get { return _runningPath; } }
        #endregion

        #region << Nested Classes >>
        /// <summary>
        /// Candidate for an order, grouped by status and ranked by rental count. The archive's
        /// total rental count is cast to int here.
        /// </summary>
        private class BarcodeAndTotalRents
        {
            public string Barcode { get; set; }
            public int RentalCount { get; set; }
        }

        /// <summary>
        /// One selected barcode together with the title id of the order it fills.
        /// </summary>
        private class BarcodeForProductResult
        {
            public long ProductId { get; set; }
            public string Barcode { get; set; }
        }



        #endregion
    }
}
