using Brarito.KioskServices.Proxy.ComponentModel;
using Brarito.Rental.Model;

namespace Brarito.KioskServices.Proxy
{
    /// <summary>
    /// Encapsulates the current inventory item
    /// </summary>
    public class InventoryItem : IInventoryItem
    {
        /// <summary>
        /// Gets or sets the deck that the item resides in
        /// </summary>
        public int? Deck
        {
            // Null when the deck is not known.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the slot that the item resides in
        /// </summary>
        public int? Slot
        {
            // Null when the slot is not known.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the barcode, if it is valid
        /// </summary>
        public string Barcode
        {
            // The setter does not check the value, so any string, including null, is stored as
            // given.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the status of the current inventory
        /// </summary>
        public InventoryItemStatus Status
        {
            // Set independently of the other properties; nothing here keeps it consistent with
            // them.
            get;
            set;
        }
    }
}
