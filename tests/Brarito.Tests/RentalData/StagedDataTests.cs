/*
 * Covers data that arrives as files in the engine data folder. Kiosk data is staged as .staged
 * files and activated on its first read, and reservations are saved as one file each. The fixture
 * points IEngineApplication's DataPath at a unique temp folder and deletes that folder afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Data;
using Brarito.Rental.Model.Reservation.DataFile;
using Xunit;

namespace Brarito.Tests.RentalData
{
    [Collection("Kiosk engine")]
    public class StagedDataTests : IDisposable
    {
        private readonly string m_dataPath = Path.Combine(Path.GetTempPath(), "kioskdata-" + Guid.NewGuid().ToString("N"));

        public StagedDataTests()
        {
            Directory.CreateDirectory(m_dataPath);
            ServiceLocator.Instance.AddService(typeof(IEngineApplication), Stub<IEngineApplication>.Of((name, args) => name == "get_DataPath" ? m_dataPath : null));
        }

        public void Dispose()
        {
            ServiceLocator.Instance.RemoveService(typeof(IEngineApplication));
            Directory.Delete(m_dataPath, true);
        }

        [Fact]
        public void StagedKioskDataIsActivatedLoadedAndReported()
        {
            // The staged versions and collections are written with the models' own ToJson, so
            // KioskData reads them in its own format.
            File.WriteAllText(Path.Combine(m_dataPath, "KioskDataVersions.staged"), new KioskVersionData { Version = new DateTime(2024, 3, 5, 14, 7, 0) }.ToJson());
            File.WriteAllText(Path.Combine(m_dataPath, "KioskDataCollections.staged"), new List<KioskCollectionData>
            {
                new KioskCollectionData { Id = 1, Name = "New", Titles = new long[] { 10, 11 } },
                new KioskCollectionData { Id = 2, Name = "Top", IsTop20 = true }
            }.ToJson());
            var chunks = new List<string>();
            // The kernel stub records each script chunk, so the test can check how the data
            // version is reported.
            var kioskData = new KioskData(Stub<IKernelService>.Of((name, args) => { chunks.Add((string)args[0]); return null; }));

            var instance = (KioskDataInstance)kioskData.GetData();

            // After the first GetData nothing is left staged. The version is compared after
            // ToLocalTime, the second collection is expected to carry SortOrder 1, and a second
            // GetData must return the same cached instance.
            Assert.False(kioskData.HasStaged());
            Assert.Equal(new DateTime(2024, 3, 5, 14, 7, 0), instance.VersionTimeStamp.ToLocalTime());
            Assert.Equal(new long[] { 10, 11 }, instance.Collections[0].Titles);
            Assert.Equal(1, instance.Collections[1].SortOrder);
            Assert.Same(instance, kioskData.GetData());
            // Exactly one statistic chunk is expected, with the version timestamp formatted as
            // yyyy/MM/dd HH:mm:ss.
            Assert.Equal(new[] { $"kernel.healthsvcs_enqueuestatistic('KioskData','{instance.VersionTimeStamp:yyyy/MM/dd HH:mm:ss}')" }, chunks);
        }

        [Fact]
        public void SavedReservationsLoadAgainAndUnreadableOnesAreSetAside()
        {
            var first = new ReservationData(m_dataPath).LoadData();
            Assert.True(first.Save(new ReservationDataFile_V002 { ReferenceNumber = "R100", HashedCardId = "card1" }));
            // A malformed file sits next to a good one; loading must skip it and rename it to the
            // corrupt_dat extension.
            File.WriteAllText(Path.Combine(m_dataPath, "Reservations", "R200.dat"), "{ broken");

            var loaded = new ReservationData(m_dataPath).LoadData();

            var file = Assert.Single(loaded.DataFiles);
            Assert.Equal("card1", ((ReservationDataFile_V002)file.Value).HashedCardId);
            Assert.True(File.Exists(Path.Combine(m_dataPath, "Reservations", "R200.corrupt_dat")));
            // Delete removes the file from disk, so a fresh load finds no reservations.
            loaded.Delete(file.Value);
            Assert.Empty(new ReservationData(m_dataPath).LoadData().DataFiles);
        }
    }
}
