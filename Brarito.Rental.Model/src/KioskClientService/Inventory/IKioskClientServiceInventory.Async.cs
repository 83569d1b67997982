/*
 * Declares the awaited inventory reports, each addressed by store number and returning
 * IKioskClientServiceResult. They cover a snapshot of items, a list of disc actions from a named
 * job, and a single fraud read of a barcode.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Brarito.KioskEngine.ComponentModel.KioskServices;

namespace Brarito.Rental.Model.KioskClientService.Inventory
{
    /// <summary>
    /// The inventory calls that the kiosk services proxy (031) awaits.
    /// </summary>
    public partial interface IKioskClientServiceInventory
    {
        Task<IKioskClientServiceResult> SnapshotAsync(string storeNumber, IEnumerable<IInventoryItem> items);

        /// <summary>
        /// Each action is a string dictionary, and one call can carry several.
        /// </summary>
        Task<IKioskClientServiceResult> DiscActionAsync(string storeNumber, string userName, string jobName, DateTime jobTimestamp, List<Dictionary<string, string>> actionList);

        Task<IKioskClientServiceResult> DiscFraudAsync(string storeNumber, string barcode, DateTime readDate, Dictionary<string, string> properties);
    }
}
