namespace Brarito.Rental.Model
{
    /// <summary>
    /// One slot of the kiosk as reported in an inventory snapshot; Deck and Slot are null when
    /// unknown.
    /// </summary>
    public interface IInventoryItem
    {
        int? Deck { get; set; }

        int? Slot { get; set; }

        string Barcode { get; set; }

        InventoryItemStatus Status { get; set; }
    }

    public enum InventoryItemStatus
    {
        Occupied
    }
}
