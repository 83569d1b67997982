/*
 * Round-trips barcode scan records through the cache file. Each test instance gets its own temp
 * DataPath, created in the constructor and deleted in Dispose. The test writes two records and
 * reads them back in order with their camera type and fraud flag. It then writes an empty list,
 * which removes the file, and checks that a read still succeeds with an empty list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brarito.FraudServices.Proxy;
using Brarito.KioskEngine.ComponentModel.FraudServices;
using Brarito.KioskEngine.Environment.FraudServices;
using Xunit;

namespace Brarito.Tests.Proxies
{
    public class BarcodeTrackingInfoCacheFileTests : IDisposable
    {
        private readonly BarcodeTrackingInfoCacheFile m_file = new BarcodeTrackingInfoCacheFile { DataPath = Path.Combine(Path.GetTempPath(), "barcode-cache-" + Guid.NewGuid().ToString("N")) };

        public BarcodeTrackingInfoCacheFileTests()
        {
            Directory.CreateDirectory(m_file.DataPath);
        }

        public void Dispose()
        {
            Directory.Delete(m_file.DataPath, true);
        }

        [Fact]
        public void CachedScansReadBackAndAnEmptyListRemovesTheFile()
        {
            var scans = new List<IBarcodeTrackingInfo>
            {
                new BarcodeTrackingInfo { Barcode = "B1", ScanAttempt = 2, CameraType = CameraGeneration.DirectShow },
                new BarcodeTrackingInfo { Barcode = "B2", MarkedAsFraud = true }
            };
            Assert.True(m_file.WriteBarcodeTrackingInfoCacheFile(scans));
            // The return value reports success; the records come back through out, in the order
            // they were written.
            Assert.True(m_file.ReadBarcodeTrackingInfoCacheFile(out var read));
            var first = (BarcodeTrackingInfo)read[0];
            Assert.Equal(new[] { "B1", "B2" }, read.Cast<BarcodeTrackingInfo>().Select(s => s.Barcode));
            Assert.Equal(CameraGeneration.DirectShow, first.CameraType);
            Assert.True(((BarcodeTrackingInfo)read[1]).MarkedAsFraud);

            // Writing an empty list deletes the file instead of leaving an empty one, and reading
            // with no file still returns true.
            Assert.True(m_file.WriteBarcodeTrackingInfoCacheFile(new List<IBarcodeTrackingInfo>()));
            Assert.False(File.Exists(m_file.BarcodeTrackingInfoCacheFileNameFullPath));
            Assert.True(m_file.ReadBarcodeTrackingInfoCacheFile(out read));
            Assert.Empty(read);
        }
    }
}
