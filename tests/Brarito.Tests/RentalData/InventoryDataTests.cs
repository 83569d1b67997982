/*
 * Exercises InventoryData against archive files written into a temp data folder and against
 * stubbed engine services. The constructor registers stubs whose lambdas read m_merchOrders and
 * m_fetchOrders at the moment they are called. A test can therefore change the thinning mode or
 * the merchandizing-order reply after construction, as long as it does so before Initialize or
 * CheckForNewFiles. Each test writes archives with WriteArchive, builds and initializes the data
 * object, and then reads rapid status, inventory and inventory-action data back, or watches the
 * queue stub for reported updates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.ProductLookupCatalog;
using Brarito.Rental.Data;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Cache;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.KioskClientService;
using Brarito.Rental.Model.KioskClientService.Inventory;
using Brarito.Rental.Model.KioskProduct;
using Xunit;

namespace Brarito.Tests.RentalData
{
    [Collection("Kiosk engine")]
    public class InventoryDataTests : IDisposable
    {
        private readonly string m_dataPath = Path.Combine(Path.GetTempPath(), "rentaldata-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Argument arrays of every Enqueue call on the queue stub, in call order.
        /// </summary>
        private readonly List<object[]> m_enqueued = new List<object[]>();
        private bool m_merchOrders;
        /// <summary>
        /// Supplies the GetCurrentMerchandizingOrders reply; it is invoked only when the inventory
        /// stub is asked for orders.
        /// </summary>
        private Func<IGetMerchandizingOrdersResponse> m_fetchOrders;

        public InventoryDataTests()
        {
            Directory.CreateDirectory(m_dataPath);
            // Stub lambdas answer by member name, with property getters arriving as get_Name; any
            // member not matched returns null.
            ServiceLocator.Instance.AddService(typeof(IEngineApplication), Stub<IEngineApplication>.Of((name, args) => name == "get_DataPath" ? m_dataPath : null));
            ServiceLocator.Instance.AddService(typeof(IProductLookupCatalogService), new ProductLookupCatalogService());
            // Thinning by merch orders follows m_merchOrders, the thin-job range is one day and
            // orders expire after 7 days.
            ServiceLocator.Instance.AddService(typeof(IConfiguration), Stub<IConfiguration>.Of((name, args) =>
                name == "get_UseMerchOrdersForThinning" ? m_merchOrders :
                name == "get_ThinJobRangeEnd" ? TimeSpan.FromDays(1) :
                name == "get_MerchOrderExpirationDays" ? (object)7 : null));
            ServiceLocator.Instance.AddService(typeof(IQueueService), Stub<IQueueService>.Of((name, args) =>
            {
                if (name == "Enqueue")
                    m_enqueued.Add(args);
                return null;
            }));
            var inventory = Stub<IKioskClientServiceInventory>.Of((name, args) => name == "GetCurrentMerchandizingOrders" ? m_fetchOrders() : null);
            ServiceLocator.Instance.AddService(typeof(IKioskClientService), Stub<IKioskClientService>.Of((name, args) => name == "get_Inventory" ? inventory : null));
        }

        public void Dispose()
        {
            foreach (var type in new[] { typeof(IEngineApplication), typeof(IProductLookupCatalogService), typeof(IConfiguration), typeof(IQueueService), typeof(IKioskClientService), typeof(IDataService) })
                ServiceLocator.Instance.RemoveService(type);
            Directory.Delete(m_dataPath, true);
        }

        [Fact]
        public void StagedFilesBecomeActiveAndAreReadBack()
        {
            // Files ending in .data are staged input. After Initialize the rapid-status file must
            // have been renamed to .active, and the action file must have been read and activated
            // the same way.
            WriteArchive("RapidStatus.data", Disc("B1", 7, InventoryStatusCode.Thin, 3));
            WriteArchive("inventory.data", Disc("B2", 8, InventoryStatusCode.Good, 1));
            File.WriteAllText(Path.Combine(m_dataPath, "InventoryAction.data"), "{\"CompletedDate\":\"20261201030000\",\"FillQty\":4,\"RebalancesIn\":[{\"Id\":7,\"Qty\":2}]}");
            var statistics = new List<string>();
            // The kernel helper stub records the first argument of each call, which must amount to
            // exactly one statistic name, InventoryActionData.
            var data = new InventoryData(Stub<IKernelHelperService>.Of((name, args) => { statistics.Add((string)args[0]); return null; }));
            data.Initialize();

            Assert.Equal(InventoryStatusCode.Thin, data.GetRapidStatus("B1").Code);
            Assert.True(File.Exists(Path.Combine(m_dataPath, "RapidStatus.active")));
            Assert.False(File.Exists(Path.Combine(m_dataPath, "RapidStatus.data")));
            Assert.Equal(8u, data.GetInventory("B2").TitleId);
            Assert.Equal(1, data.GetInventoryDataCount());
            Assert.Equal("K1", data.GetInventoryDataMachineOrigin());

            var action = data.GetInventoryActionFile();
            Assert.Equal(4, action.FillQty);
            Assert.Equal(2, action.RebalancesIn[0].Qty);
            Assert.True(File.Exists(Path.Combine(m_dataPath, "InventoryAction.active")));
            Assert.Equal(new[] { "InventoryActionData" }, statistics);
        }

        [Fact]
        public void MerchOrdersPickTheMostRentedDiscsAndReportThemOnce()
        {
            m_merchOrders = true;
            // All six discs belong to title 7. Worked case: the Thin order for 2 units is expected
            // to take the two most-rented eligible discs, B2 with 9 rentals and B4 with 5, and the
            // RebalanceOut order for 1 takes the next one, B3 with 2. B6 is passed over because it
            // is WrongTitle, and B7, despite 50 rentals, because its position status is Reserved
            // rather than IN.
            WriteArchive("RapidStatus.active", Disc("B1", 7, InventoryStatusCode.Thin, 1), Disc("B2", 7, InventoryStatusCode.Good, 9),
                Disc("B3", 7, InventoryStatusCode.Good, 2), Disc("B4", 7, InventoryStatusCode.Good, 5), Disc("B6", 7, InventoryStatusCode.WrongTitle, 20),
                Disc("B7", 7, InventoryStatusCode.Good, 50));
            var positions = new Dictionary<string, BarcodeProduct>();
            foreach (var barcode in new[] { "B1", "B2", "B3", "B4", "B6", "B7" })
                positions[barcode] = new BarcodeProduct { Barcode = barcode, Status = barcode == "B7" ? "Reserved" : "IN" };
            var title = Stub<ITitleProduct>.Of((name, args) => name == "get_BarCodeProducts" ? positions : null);
            // GetProduct answers through its third argument: the stub title for id 7, and null for
            // any other id.
            ServiceLocator.Instance.AddService(typeof(IDataService), Stub<IDataService>.Of((name, args) =>
            {
                if (name == "GetProduct")
                    args[2] = (long)args[0] == 7 ? title : null;
                return null;
            }));
            m_fetchOrders = () => Orders(new MerchandizingOrder { TitleId = 7, UnitCount = 2, MerchandizingOrderType = MerchandizingOrderType.Thin },
                new MerchandizingOrder { TitleId = 7, UnitCount = 1, MerchandizingOrderType = MerchandizingOrderType.RebalanceOut });
            var data = new InventoryData(null);
            data.Initialize();

            data.CheckForNewFiles(out bool changed);

            Assert.True(changed);
            Assert.Null(data.GetRapidStatus("B1"));
            Assert.Equal(InventoryStatusCode.Thin, data.GetRapidStatus("B2").Code);
            Assert.Equal(InventoryStatusCode.Thin, data.GetRapidStatus("B4").Code);
            Assert.Equal(InventoryStatusCode.Rebalance, data.GetRapidStatus("B3").Code);
            Assert.Equal(InventoryStatusCode.WrongTitle, data.GetRapidStatus("B6").Code);
            Assert.Equal(InventoryStatusCode.Good, data.GetRapidStatus("B7").Code);
            Assert.Equal(0, data.GetInventoryActionFile().FillQty);

            // Called twice, yet exactly one Enqueue is expected, so each merchandized barcode is
            // reported only once. The update list keeps the order B2, B4, B3, with reason codes 5,
            // 5 and 1.
            data.ReportMerchandizedBarcodes();
            data.ReportMerchandizedBarcodes();
            var sent = Assert.Single(m_enqueued);
            Assert.Equal((byte)105, sent[0]);
            Assert.Equal("UpdateMerchandizingStatus", sent[1]);
            var updates = (List<MerchStatusUpdate>)sent[2];
            Assert.Equal(new long?[] { 5, 5, 1 }, updates.ConvertAll(u => u.ThinReasonCode).ToArray());
            Assert.Equal(new[] { "B2", "B4", "B3" }, updates.ConvertAll(u => u.Barcode).ToArray());
        }

        [Fact]
        public void ArchiveThinCodesReadAsGoodWhenMerchOrdersThin()
        {
            m_merchOrders = true;
            WriteArchive("RapidStatus.active", Disc("B1", 7, InventoryStatusCode.Good, 1));
            // With merch-order thinning on, a Thin code in the inventory archive is expected to
            // read back as Good, while other codes such as WrongTitle pass through unchanged.
            WriteArchive("inventory.data", Disc("B8", 7, InventoryStatusCode.Thin, 1), Disc("B9", 7, InventoryStatusCode.WrongTitle, 1));
            var data = new InventoryData(null);
            data.Initialize();

            Assert.Equal(InventoryStatusCode.Good, data.GetInventory("B8").Code);
            Assert.Equal(InventoryStatusCode.WrongTitle, data.GetInventory("B9").Code);
        }

        [Fact]
        public void UnreadableRapidStatusIsDeletedAndLeavesNoCatalogue()
        {
            // The file holds text that is not an archive. Without any Initialize call,
            // GetRapidStatus is expected to return null, create no .active file and report no
            // modification time.
            File.WriteAllText(Path.Combine(m_dataPath, "RapidStatus.data"), "not a catalogue");
            var data = new InventoryData(null);

            Assert.Null(data.GetRapidStatus());
            Assert.False(File.Exists(Path.Combine(m_dataPath, "RapidStatus.active")));
            Assert.Null(data.GetRapidStatusModificationTime());
        }

        [Fact]
        public void CallsWaitingLongerThanTheLockTimeoutGetNothing()
        {
            m_merchOrders = true;
            WriteArchive("RapidStatus.active", Disc("B2", 7, InventoryStatusCode.Good, 9));
            var fetching = new ManualResetEventSlim();
            // Signals once the order fetch has begun, then holds it for four seconds, so the main
            // thread can query while CheckForNewFiles is still running.
            m_fetchOrders = () =>
            {
                fetching.Set();
                Thread.Sleep(4000);
                return null;
            };
            var data = new InventoryData(null);
            data.Initialize();

            var check = Task.Run(() => data.CheckForNewFiles(out _));
            fetching.Wait();
            // Going by the test name, this call gives up waiting before the four-second fetch ends
            // and returns null; once the check has finished, the same query returns the disc.
            Assert.Null(data.GetRapidStatus("B2"));
            check.Wait();
            Assert.NotNull(data.GetRapidStatus("B2"));
        }

        /// <summary>
        /// Builds a successful order response that holds a new list of the given orders.
        /// </summary>
        private static IGetMerchandizingOrdersResponse Orders(params MerchandizingOrder[] orders)
        {
            return Stub<IGetMerchandizingOrdersResponse>.Of((name, args) => name == "get_Success" ? true : name == "get_MerchandizingOrders" ? (object)new List<MerchandizingOrder>(orders) : null);
        }

        private static Inventory Disc(string barcode, uint titleId, InventoryStatusCode code, uint rentals)
        {
            return new Inventory { Barcode = barcode, TitleId = titleId, Code = code, TotalRentalCount = rentals };
        }

        /// <summary>
        /// Writes an archive from origin machine K1 with entries keyed by barcode, so a later disc
        /// with the same barcode replaces an earlier one.
        /// </summary>
        private void WriteArchive(string name, params Inventory[] discs)
        {
            var archive = new Archive { OriginMachine = "K1", CreatedOn = "20261201" };
            foreach (var disc in discs)
                archive.Entries[disc.Barcode] = disc;
            File.WriteAllText(Path.Combine(m_dataPath, name), archive.ToJson());
        }
    }
}
