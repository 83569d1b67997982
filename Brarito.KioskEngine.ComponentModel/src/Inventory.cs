namespace Brarito.KioskEngine.ComponentModel
{
    /// <summary>
    /// One disc of the kiosk's inventory: its barcode, title and status.
    /// </summary>
    public class Inventory
    {
        public string Barcode { get; set; }

        public uint TitleId { get; set; }

        public InventoryStatusCode Code { get; set; }

        public uint TotalRentalCount { get; set; }
    }
}
