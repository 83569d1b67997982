using System.Collections.Generic;

namespace Brarito.KioskEngine.ComponentModel
{
    /// <summary>
    /// The product lookup catalogue (rapid status): every disc keyed by barcode.
    /// </summary>
    public class ProductLookupCatalogModel
    {
        public Dictionary<string, Inventory> Barcodes { get; set; } = new Dictionary<string, Inventory>();
    }
}
