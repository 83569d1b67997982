using System.Collections.Generic;
using System.Linq;
using Brarito.Core;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Local;

namespace Brarito.KioskServices.Proxy
{
    internal static class RemovedQueueItemExtensions
    {
        /// <summary>
        /// The removed items as inventory items with no deck or slot, for the snapshot sent to the kiosk services.
        /// </summary>
        public static IEnumerable<IInventoryItem> ToInventoryItems(this List<RemovedQueueItem> items)
        {
            return items.Select(i => new InventoryItem
            {
                Barcode = i.Barcode,
                Status = Enum<InventoryItemStatus>.ParseIgnoringCase(i.Status, InventoryItemStatus.Occupied)
            });
        }
    }
}
