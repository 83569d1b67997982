/*
 * Implements CompressionAlgorithm with the LZMA encoder and decoder. The format is the 5
 * coder-property bytes, then an 8-byte little-endian uncompressed length, then the compressed
 * data. The array methods only wrap their buffers in MemoryStreams and call the stream methods, so
 * both forms produce and read the same layout.
 */
using System;
using System.IO;
using SevenZip.Compression.LZMA;
namespace Brarito.Compression
{
	public partial class LzmaCompressionAlgorithm : CompressionAlgorithm
	{
		public override byte[] Compress(byte[] source)
		{
			using (var targetStream = new MemoryStream())
			{
				using (var sourceStream = new MemoryStream(source))
				{
					Compress(sourceStream, targetStream);
					return targetStream.ToArray();
				}
			}
		}

		public override byte[] Decompress(byte[] source)
		{
			using (var targetStream = new MemoryStream())
			{
				using (var sourceStream = new MemoryStream(source))
				{
					Decompress(sourceStream, targetStream);
					return targetStream.ToArray();
				}
			}
		}

		/// <summary>
		/// Writes the header that Decompress expects: the 5-byte properties, the 8-byte
		/// little-endian uncompressed size, then the payload.
		/// </summary>
		public override void Compress(Stream source, Stream target)
		{
			var encoder = new Encoder();
			encoder.WriteCoderProperties(target);
			// Counts only the bytes after the current position, so source must support Length and
			// Position. For example, a 1,000-byte stream at position 200 stores a size of 800.
			var size = source.Length - source.Position;
			for (var index = 0; index < 8; index++)
				target.WriteByte((byte)(size >> (8 * index)));

			encoder.Code(source, target, -1, -1, null);
		}

		public override void Decompress(Stream source, Stream target)
		{
			var numArray = new byte[5];
			// The 5 property bytes written by WriteCoderProperties must come first. A shorter
			// input cannot hold this header.
			if (source.Read(numArray, 0, 5) != 5)
				throw new Exception("input .lzma is too short");

			var decoder = new Decoder();
			decoder.SetDecoderProperties(numArray);
			long num = 0;
			for (var index = 0; index < 8; index++)
			{
				var num1 = source.ReadByte();
				if (num1 < 0)
					throw new Exception("Can't Read 1");

				// Rebuilds the size one byte at a time, lowest byte first, matching the write loop
				// in Compress. For example, bytes 0x20 0x03 followed by zeros give 800.
				num |= (Convert.ToInt64((byte)num1) << (8 * index));
			}

			// Everything after the 13 header bytes is passed to the decoder as compressed input.
			var inSize = source.Length - source.Position;
			decoder.Code(source, target, inSize, num, null);
		}
	}
}
