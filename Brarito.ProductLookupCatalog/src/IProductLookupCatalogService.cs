using Brarito.KioskEngine.ComponentModel;

namespace Brarito.ProductLookupCatalog
{
    public interface IProductLookupCatalogService
    {
        /// <summary>
        /// Null when the file can't be read.
        /// </summary>
        ProductLookupCatalogModel GetProductLookupCatalog(string path);
    }
}
