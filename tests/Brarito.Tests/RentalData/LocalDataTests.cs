/*
 * Checks that LocalData persists offline bad-card attempts and removed queue items, and that a
 * data-store write failure reaches the error handler a script registers with the kernel.
 * StartDataStore registers a DataStoreService over the test's temp folder. Calling it again
 * between steps puts a fresh store over the same folder, so whatever a reload sees must have been
 * persisted by the earlier store.
 */
using System;
using System.IO;
using System.Linq;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.KioskEngine.Kernel;
using Brarito.Rental.Data;
using Brarito.Rental.Model.Local;
using Xunit;

namespace Brarito.Tests.RentalData
{
    [Collection("Kiosk engine")]
    public class LocalDataTests : IDisposable
    {
        private readonly string m_dataPath = Path.Combine(Path.GetTempPath(), "localdata-" + Guid.NewGuid().ToString("N"));

        public LocalDataTests()
        {
            StartDataStore();
        }

        public void Dispose()
        {
            ServiceLocator.Instance.RemoveService(typeof(IDataStoreService));
            if (Directory.Exists(m_dataPath))
                Directory.Delete(m_dataPath, true);
        }

        [Fact]
        public void BadCardAttemptsAreKeptInTheDataStore()
        {
            var instance = new LocalData().LoadData();
            // Two failed attempts on the same card add up in one entry, so the reloaded count is
            // expected to be 2.
            instance.UpdateAccountOnOfflineBadCardList("card1");
            instance.UpdateAccountOnOfflineBadCardList("card1");

            StartDataStore();
            var reloaded = new LocalData().LoadData();
            Assert.True(reloaded.IsAccountOnOfflineBadCardList("card1"));
            var card = ((LocalDataInstance)reloaded).BadCardList["card1"];
            Assert.Equal(2, card.NumberOfAttempts);
            // LastAttempt must have zero seconds, so it is kept at minute precision; the
            // two-minute bound allows for that truncation plus the test's run time.
            Assert.Equal(0, card.LastAttempt.Value.Second);
            Assert.True(DateTime.Now - card.LastAttempt.Value < TimeSpan.FromMinutes(2));

            // Removal must persist too: another fresh store over the same folder no longer lists
            // the card.
            reloaded.RemoveAccountFromOfflineBadCardList("card1");
            StartDataStore();
            Assert.False(new LocalData().LoadData().IsAccountOnOfflineBadCardList("card1"));
        }

        [Fact]
        public void RemovedQueueItemsAreAddedListedAndDeleted()
        {
            var data = new LocalData();
            data.AddRemovedQueueItem(new RemovedQueueItem { HashId = "q1", Barcode = "B1", Status = "Removed" });
            data.AddRemovedQueueItem(new RemovedQueueItem { HashId = "q2", Barcode = "B2", Status = "Thin" });
            // Deletion matches on HashId alone, and deleting q1 a second time is expected to do no
            // harm.
            data.DeleteRemovedQueueItem(new RemovedQueueItem { HashId = "q1" });
            data.DeleteRemovedQueueItem(new RemovedQueueItem { HashId = "q1" });

            var item = Assert.Single(data.GetRemovedQueueItems());
            Assert.Equal(new[] { "q2", "B2", "Thin" }, new[] { item.HashId, item.Barcode, item.Status });
        }

        [Fact]
        public void DataStoreFailureGoesToTheScriptsErrorHandler()
        {
            ServiceLocator.Instance.AddService(typeof(IDebugService), Stub<IDebugService>.Of((name, args) => null));
            ServiceLocator.Instance.AddService(typeof(IKernelFunctionRegistryService), KernelFunctionRegistryService.Instance);
            KernelService.Instance.Initialize();
            KernelFunctionRegistryService.Instance.Reset();
            KernelService.Instance.RegisterFunctions(KernelFunctionRegistryService.Instance.GetKernelFunctions());
            // Every Set call on this store throws an IOException, which LocalData is expected to
            // pass to the script handler; the handler records the store name, Local.
            ServiceLocator.Instance.AddService(typeof(IDataStoreService), Stub<IDataStoreService>.Of((name, args) =>
            {
                if (name == "Set")
                    throw new IOException("disk full");
                return null;
            }));
            try
            {
                // Registers a script callback that saves the failing store's name in the global
                // failed and returns true.
                KernelService.Instance.ExecuteChunk("failed = nil; kernel.registerdatastoreerrorhandler(function(store) failed = store; return true end)");

                new LocalData().UpdateBadCard(new BadCard { HashId = "card1", NumberOfAttempts = 1 });

                Assert.Equal("Local", KernelService.Instance.ExecuteChunk("return failed").Single());
            }
            finally
            {
                // Resets the kernel's environment functions and drops the debug stub so later
                // tests in the collection start clean; Dispose removes the throwing store stub.
                EnvironmentFunctions.Reset();
                ServiceLocator.Instance.RemoveService(typeof(IDebugService));
            }
        }

        private void StartDataStore()
        {
            ServiceLocator.Instance.AddService(typeof(IDataStoreService), new DataStoreService(m_dataPath));
        }
    }
}
