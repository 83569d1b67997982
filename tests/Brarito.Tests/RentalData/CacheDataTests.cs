/*
 * Checks that CacheData.LoadData builds titles and their discs from cache tables in the data
 * store. The fixture gives each test a fresh DataStoreService rooted in a unique temp folder and
 * registers it in the process-wide ServiceLocator, so LoadData sees only the rows the test writes.
 * Dispose unregisters the store and deletes the folder.
 */
using System;
using System.IO;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Data;
using Xunit;

namespace Brarito.Tests.RentalData
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel, which keeps fixtures that swap services
    /// on the shared ServiceLocator from overlapping.
    /// </summary>
    [Collection("Kiosk engine")]
    public class CacheDataTests : IDisposable
    {
        private readonly string m_dataPath = Path.Combine(Path.GetTempPath(), "cachedata-" + Guid.NewGuid().ToString("N"));
        private readonly DataStoreService m_store;

        public CacheDataTests()
        {
            m_store = new DataStoreService(m_dataPath);
            ServiceLocator.Instance.AddService(typeof(IDataStoreService), m_store);
        }

        public void Dispose()
        {
            ServiceLocator.Instance.RemoveService(typeof(IDataStoreService));
            if (Directory.Exists(m_dataPath))
                Directory.Delete(m_dataPath, true);
        }

        [Fact]
        public void CacheTablesFromTheDataStoreMakeTitlesWithTheirDiscs()
        {
            // BarcodePosition keys are deck@slot: 2@15 is expected to come back as Deck 2 and Slot
            // 15, while 3@1 is kept whole as the Position of B2.
            m_store.Set("cache", "BarcodePosition", "2@15", "{ barcode = \"B1\", status = \"IN\" }");
            m_store.Set("cache", "BarcodePosition", "3@1", "{ barcode = \"B2\", status = \"OUT\" }");
            m_store.Set("cache", "ProductCatalog", "100", "{ is_available = true, in_stock = false, product_type_name = \"DVD\" }");
            // The creation and max-order dates are yyyyMMdd text and sold_out is yyyyMMddHHmmss;
            // the asserts below check that both forms parse to DateTime.
            m_store.Set("cache", "ProductHistory", "100", "{ ofr_count = 4, created_date = \"20240102\", last_max_ofr_date = \"20240105\", sold_out = \"20240106103000\" }");
            // B9 is linked to title 100 but has no BarcodePosition row, so the title's single disc
            // must be B1.
            m_store.Set("cache", "ProductToBarcode", "100", "{ [\"B1\"] = true, [\"B9\"] = true }");

            var instance = new CacheData().LoadData();

            var title = instance.Titles[100];
            Assert.True(title.IsAvailable);
            Assert.Equal("DVD", title.ProductTypeName);
            Assert.Equal(4, title.OfrCount);
            Assert.Equal(1, title.LastMaxOfr);
            Assert.Equal(new DateTime(2024, 1, 2), title.CreatedDate);
            Assert.Equal(new DateTime(2024, 1, 5), title.LastMaxOfrDate);
            Assert.Equal(new DateTime(2024, 1, 6, 10, 30, 0), title.SoldOut);
            var disc = Assert.Single(title.BarcodeProducts).Value;
            Assert.Equal(new object[] { "B1", 2, 15, "IN" }, new object[] { disc.Barcode, disc.Deck, disc.Slot, disc.Status });
            Assert.Equal("3@1", instance.BarcodeProducts["B2"].Position);
        }
    }
}
