/*
 * Reads the kiosk's local inventory files through the injected IInventoryData and forwards the
 * remaining calls to the IInventoryServices proxy found in the service locator. The local members
 * only reshape data, such as turning the action file's rebalance entries into RebalancesInModel
 * items, or supply defaults when a file is missing. The remote members pass their arguments
 * through unchanged, and any result reaches the caller through the RemoteServiceCallback it gave.
 * Besides the data object, the class keeps no state of its own.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskServices.Proxy.ComponentModel;
using Brarito.Rental.Model;

namespace Brarito.Rental.Services
{
    /// <summary>
    /// The rental application's inventory: the rapid status, inventory and inventory action files of the
    /// rental data (005), and the returns, snapshots, fraud status and disc actions handed on to the kiosk
    /// services' inventory proxy.
    /// </summary>
    public class InventoryService : IInventoryService
    {
        private readonly IInventoryData _inventoryData;

        public InventoryService(IInventoryData inventoryData)
        {
            _inventoryData = inventoryData;
        }

        /// <summary>
        /// Looked up on each access rather than cached, so every call uses whichever proxy the
        /// service locator holds at that moment.
        /// </summary>
        private static IInventoryServices Remote => ServiceLocator.Instance.GetService<IInventoryServices>();

        public DateTime? InventoryActionModificationTime => _inventoryData.GetInventoryActionModificationTime();

        public DateTime? RapidStatusModificationTime => _inventoryData.GetRapidStatusModificationTime();

        public ProductLookupCatalogModel GetRapidStatus() => _inventoryData.GetRapidStatus();

        public KioskEngine.ComponentModel.Inventory GetRapidStatus(string barcode) => _inventoryData.GetRapidStatus(barcode);

        public KioskEngine.ComponentModel.Inventory GetInventory(string barcode) => _inventoryData.GetInventory(barcode);

        public List<RebalancesInModel> GetRebalancesIn()
        {
            // A missing action file or rebalance list yields an empty list, never null; each
            // entry's Id becomes TitleId and Qty becomes Quantity, e.g. Id 42, Qty 3 gives TitleId
            // 42, Quantity 3.
            return _inventoryData.GetInventoryActionFile()?.RebalancesIn?.Select(r => new RebalancesInModel { TitleId = r.Id, Quantity = r.Qty }).ToList() ?? new List<RebalancesInModel>();
        }

        /// <summary>
        /// No action file gives 0.
        /// </summary>
        public int GetFillQuantity() => _inventoryData.GetInventoryActionFile()?.FillQty ?? 0;

        /// <summary>
        /// Takes in the newly dropped files; newRapidStatus runs when the rapid status changed, inventoryCompletion
        /// once the check is done.
        /// </summary>
        public void CheckForNewFiles(Action inventoryCompletion, Action newRapidStatus)
        {
            // The data layer reports through the out flag whether the rapid status file changed
            // during this check.
            _inventoryData.CheckForNewFiles(out bool rapidStatusChanged);
            if (rapidStatusChanged)
                newRapidStatus?.Invoke();
            // Runs after newRapidStatus and whether or not anything changed; either callback may
            // be null.
            inventoryCompletion?.Invoke();
        }

        public void ReportUnmerchandizedBarcodes(List<string> barcodes) => _inventoryData.ReportUnmerchandizedBarcodes(barcodes);

        public IInventoryItem CreateInventoryItem(string barcode, int? deck, int? slot, InventoryItemStatus status) => Remote.CreateInventoryItem(barcode, deck, slot, status);

        public void Return(string storeNumber, ReturnType returnType, string barcode, int deck, int slot, string returnTime, bool failedSecurityRead, string fileName, RemoteServiceCallback callback)
        {
            Remote.Return(storeNumber, returnType, barcode, deck, slot, returnTime, failedSecurityRead, fileName, callback);
        }

        public void Snapshot(string storeNumber, ReadOnlyCollection<IInventoryItem> items, RemoteServiceCallback callback) => Remote.Snapshot(storeNumber, items, callback);

        public void UpdateFraudStatus(string storeNumber, string barcode, string isFraud, string readTime, RemoteServiceCallback completeCallback)
        {
            Remote.UpdateFraudStatus(storeNumber, barcode, isFraud, readTime, completeCallback);
        }

        public void FmaDiscAction(string storeNumber, string username, string jobName, string jobTimeStamp, List<Dictionary<string, string>> actionList, RemoteServiceCallback completeCallback)
        {
            Remote.FmaDiscAction(storeNumber, username, jobName, jobTimeStamp, actionList, completeCallback);
        }
    }
}
