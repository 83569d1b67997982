/*
 * Reads the kiosk's stored inventory data: its count, machine origin and creation text, and
 * lookups of one barcode or of a batch keyed by barcode. It also gives rapid status, the inventory
 * action file, and saved dates for the last completed run and thin job. The nullable dates let an
 * implementation report that no date is stored.
 */
using System;
using System.Collections.Generic;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.KioskClientService.Inventory;

namespace Brarito.Rental.Model
{
    public interface IInventoryData
    {
        string DataPath { get; }

        string RunningPath { get; }

        void Initialize();

        /// <summary>
        /// Every implementation must assign the out flag before it returns, so callers always get a
        /// definite answer.
        /// </summary>
        void CheckForNewFiles(out bool rapidStatusChanged);

        long GetInventoryDataCount();

        string GetInventoryDataMachineOrigin();

        string GetInventoryDataCreatedOn();

        Brarito.KioskEngine.ComponentModel.Inventory GetInventory(string barcode);

        Dictionary<string, Brarito.KioskEngine.ComponentModel.Inventory> GetInventories(List<string> barcodes);

        Brarito.KioskEngine.ComponentModel.Inventory GetRapidStatus(string barcode);

        ProductLookupCatalogModel GetRapidStatus();

        InventoryActionFile GetInventoryActionFile();

        DateTime? GetLastCompletedDate();

        DateTime? GetLastRunThinJobDate();

        void SetLastCompletedDate(DateTime dt);

        void SetLastRunThinJobDate(DateTime dt);

        DateTime? GetInventoryActionModificationTime();

        DateTime? GetRapidStatusModificationTime();

        void ReportMerchandizedBarcodes();

        void ReportUnmerchandizedBarcodes(List<string> barcodesToReport);
    }
}
