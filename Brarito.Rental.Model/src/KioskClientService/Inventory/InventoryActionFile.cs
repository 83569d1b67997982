using System;
using System.Collections.Generic;

namespace Brarito.Rental.Model.KioskClientService.Inventory
{
    /// <summary>
    /// Work list for the kiosk's inventory job: titles to fill by rebalance, and when the last run
    /// completed ("yyyyMMddHHmmss").
    /// </summary>
    public class InventoryActionFile
    {
        public string CompletedDate { get; set; }

        public int? FillQty { get; set; }

        public List<RebalancesIn> RebalancesIn { get; set; }
    }

    public class RebalancesIn
    {
        public long Id { get; set; }

        public int Qty { get; set; }
    }

    /// <summary>
    /// The dates the inventory jobs keep between runs, saved as JSON.
    /// </summary>
    public class InventoryDataJsonFile
    {
        public DateTime? LastCompletedDate { get; set; }

        public DateTime? LastRunThinJobDate { get; set; }

        public DateTime? LastMerchOrderDate { get; set; }

        public DateTime? LastMerchOrdersReceivedDate { get; set; }
    }
}
