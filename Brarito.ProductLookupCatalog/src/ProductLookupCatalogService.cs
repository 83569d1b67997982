/*
 * Reads an inventory archive file into a catalogue model of its barcode entries; any exception
 * while opening or reading it is logged and gives null.
 */
using System;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.ProductLookupCatalog
{
    public class ProductLookupCatalogService : IProductLookupCatalogService
    {
        public ProductLookupCatalogModel GetProductLookupCatalog(string path)
        {
            try
            {
                using (Archive archive = Archive.Open(path))
                {
                    // Passes the archive's own dictionary, which stays usable after the empty
                    // Dispose runs.
                    return new ProductLookupCatalogModel { Barcodes = archive.Entries };
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log(string.Format("ProductLookupCatalogService: can't read {0}", path), ex);
                return null;
            }
        }
    }
}
