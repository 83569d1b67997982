/*
 * Round-trips byte arrays through each CompressionType, including empty input for LZMA, and checks
 * that ZipHelper and TarHelper archive a small folder tree and restore its files. xUnit builds a
 * new instance for each test, so each test gets its own tree under a new temp folder, which
 * Dispose deletes along with everything the test wrote there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Brarito.Compression;
using Xunit;

namespace Brarito.Tests.Compression
{
    public class CompressionTests : IDisposable
    {
        private readonly string work = Path.Combine(Path.GetTempPath(), "brarito-compression-" + Guid.NewGuid().ToString("N"));

        public CompressionTests()
        {
            Directory.CreateDirectory(Path.Combine(work, "src", "sub"));
            File.WriteAllText(Path.Combine(work, "src", "a.txt"), "alpha");
            File.WriteAllText(Path.Combine(work, "src", "sub", "b.txt"), "beta");
        }

        public void Dispose() => Directory.Delete(work, true);

        [Theory]
        [InlineData(CompressionType.None)]
        [InlineData(CompressionType.GZip)]
        [InlineData(CompressionType.Zip)]
        [InlineData(CompressionType.BZip2)]
        [InlineData(CompressionType.LZMA)]
        public void EachTypeRoundTrips(CompressionType type)
        {
            // The 16-character phrase repeated 500 times gives 8,000 highly repetitive bytes,
            // which any real codec shrinks, so the strict size check is safe to make; None is left
            // out of that check.
            var data = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("kiosk inventory ", 500)));
            var packed = data.Compress(type);
            if (type != CompressionType.None)
                Assert.True(packed.Length < data.Length);
            Assert.Equal(data, packed.Decompress(type));
        }

        [Fact]
        public void LzmaRoundTripsEmptyInput()
        {
            Assert.Empty(new byte[0].Compress(CompressionType.LZMA).Decompress(CompressionType.LZMA));
        }

        [Fact]
        public void ZipKeepsMetadataAndExtracts()
        {
            var zip = Path.Combine(work, "out.zip");
            var source = Path.Combine(work, "src") + Path.DirectorySeparatorChar;
            ZipHelper.CreateZipFile(zip, source, true, null, null, new Dictionary<string, string> { { "version", "1.2" } });

            Assert.Equal("1.2", ZipHelper.GetMetadata(zip)["version"]);
            var target = Path.Combine(work, "unzipped");
            ZipHelper.ExtractAllFiles(zip, target);
            // Reading the nested file checks that the subfolder path survives both archiving and
            // extraction, not just the top-level file.
            Assert.Equal("beta", File.ReadAllText(Path.Combine(target, "sub", "b.txt")));
        }

        [Fact]
        public void TarArchivesAndUnpacksAFolder()
        {
            var tar = Path.Combine(work, "out.tar");
            // Archive is given the relative path "src", so the process's current directory is set
            // to the work folder first. The entries then carry the src prefix, which is why the
            // checks look under target/src.
            Environment.CurrentDirectory = work;
            TarHelper.Archive("src", tar);
            var target = Directory.CreateDirectory(Path.Combine(work, "untarred")).FullName;

            TarHelper.Unpack(tar, target);

            Assert.Equal("alpha", File.ReadAllText(Path.Combine(target, "src", "a.txt")));
            Assert.Equal("beta", File.ReadAllText(Path.Combine(target, "src", "sub", "b.txt")));
        }
    }
}
