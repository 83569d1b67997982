/*
 * Loads a cache instance and applies keyed changes to its tables. Each update method takes a key
 * and raw data for one table (barcode positions, product catalog, product history,
 * product-to-barcode), and each remove method takes only the key.
 */
namespace Brarito.Rental.Model.Cache
{
    public interface ICacheData
    {
        ICacheDataInstance LoadData();

        /// <summary>
        /// Returns the affected entry and sets isNew through its out parameter; the three
        /// product-table updates return a TitleCache instead.
        /// </summary>
        BarcodeProduct UpdateBarcodePosition(ICacheDataInstance instance, string key, object data, out bool isNew);

        void RemoveBarcodePosition(ICacheDataInstance instance, string key);

        TitleCache UpdateProductCatalog(ICacheDataInstance instance, string key, object data, out bool isNew);

        void RemoveProductCatalog(ICacheDataInstance instance, string key);

        TitleCache UpdateProductHistory(ICacheDataInstance instance, string key, object data, out bool isNew);

        void RemoveProductHistory(ICacheDataInstance instance, string key);

        TitleCache UpdateProductToBarcode(ICacheDataInstance instance, string key, object data, out bool isNew);

        void RemoveProductToBarcode(ICacheDataInstance instance, string key);
    }
}
