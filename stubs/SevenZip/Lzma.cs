// Replacement for the 7-Zip LZMA SDK encoder and decoder (the SDK is not served as a package).
// Only the members Brarito.Compression calls; SharpCompress's LzmaStream does the LZMA coding.
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip.Compression.LZMA
{
    public class Encoder
    {
        private readonly LzmaEncoderProperties properties = new LzmaEncoderProperties();

        /// <summary>Writes the 5-byte LZMA properties header (lc/lp/pb and dictionary size).</summary>
        public void WriteCoderProperties(Stream outStream)
        {
            using (var probe = new LzmaStream(properties, false, new MemoryStream()))
            {
                outStream.Write(probe.Properties, 0, probe.Properties.Length);
            }
        }

        /// <summary>Encodes inStream to outStream as raw LZMA data, without the header.</summary>
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, object progress)
        {
            var buffered = new MemoryStream();
            using (var lzma = new LzmaStream(properties, false, buffered))
            {
                inStream.CopyTo(lzma);
            }
            var encoded = buffered.ToArray();
            outStream.Write(encoded, 0, encoded.Length);
        }
    }

    public class Decoder
    {
        private byte[] properties;

        public void SetDecoderProperties(byte[] properties)
        {
            this.properties = properties;
        }

        /// <summary>Decodes outSize bytes of raw LZMA data from inStream into outStream (none for outSize 0).</summary>
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, object progress)
        {
            if (outSize == 0)
            {
                return;
            }
            using (var lzma = new LzmaStream(properties, inStream, inSize, outSize))
            {
                lzma.CopyTo(outStream);
            }
        }
    }
}
