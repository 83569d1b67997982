/*
 * Mirrors the barcode and rapid status lookups of IInventoryData, exposing the modification times
 * as properties, and adds the fill quantity and the rebalance list. Here CheckForNewFiles takes
 * two callbacks in place of an out flag. The four remote calls return void and report their
 * outcome only through the RemoteServiceCallback they are given.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;

namespace Brarito.Rental.Model
{
    /// <summary>
    /// The kiosk's inventory: the rapid status of every disc, the inventory job's work list, and the
    /// calls that report returns, snapshots and disc actions to the kiosk services.
    /// </summary>
    public interface IInventoryService
    {
        DateTime? InventoryActionModificationTime { get; }

        DateTime? RapidStatusModificationTime { get; }

        ProductLookupCatalogModel GetRapidStatus();

        Inventory GetRapidStatus(string barcode);

        Inventory GetInventory(string barcode);

        List<RebalancesInModel> GetRebalancesIn();

        int GetFillQuantity();

        void CheckForNewFiles(Action inventoryCompletion, Action newRapidStatus);

        void ReportUnmerchandizedBarcodes(List<string> barcodes);

        IInventoryItem CreateInventoryItem(string barcode, int? deck, int? slot, InventoryItemStatus status);

        /// <summary>
        /// Unlike CreateInventoryItem, Return requires a deck and a slot, and it takes the return
        /// time as a string.
        /// </summary>
        void Return(string storeNumber, ReturnType returnType, string barcode, int deck, int slot, string returnTime, bool failedSecurityRead, string fileName, RemoteServiceCallback callback);

        void Snapshot(string storeNumber, ReadOnlyCollection<IInventoryItem> items, RemoteServiceCallback callback);

        /// <summary>
        /// isFraud and readTime are strings, so the caller sets their format.
        /// </summary>
        void UpdateFraudStatus(string storeNumber, string barcode, string isFraud, string readTime, RemoteServiceCallback completeCallback);

        void FmaDiscAction(string storeNumber, string username, string jobName, string jobTimeStamp, List<Dictionary<string, string>> actionList, RemoteServiceCallback completeCallback);
    }
}
