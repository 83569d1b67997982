/*
 * Wraps a byte array or stream as a single Deflate-compressed zip entry and unwraps it again,
 * using SharpZipLib's zip streams. The array overloads move data between in-memory streams in
 * BufferSize chunks and copy out only the written bytes. The stream Compress instead reads the
 * whole source with one ReadBytes call sized by source.Length, so it needs a stream with a known
 * Length. The stream Decompress writes chunks straight to target.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
namespace Brarito.Compression
{
	/// <summary>
	/// Produces a one-entry zip named "file"; Decompress reads only the first entry's data.
	/// </summary>
	public class ZipCompressionAlgorithm : CompressionAlgorithm
	{
		private const int BufferSize = 1024000;

		public override byte[] Compress(byte[] source)
		{
		    var buffer = new byte[BufferSize];
			using (var sourceStream = new MemoryStream(source))
			{
				var reader = new BinaryReader(sourceStream);
				using (var outputStream = new MemoryStream())
				{
					// Not disposed, so outputStream stays open until Finish and the copy are done.
					var outputZipStream = new ZipOutputStream(outputStream);
					// Size is set from the array length before any data is written, so the entry
					// header already records the uncompressed size.
					var zipEntry = new ZipEntry("file")
					{
						DateTime = DateTime.UtcNow,
						Size = source.Length,
						CompressionMethod = CompressionMethod.Deflated
					};
					outputZipStream.PutNextEntry(zipEntry);

					while(true)
					{
						var readLength = reader.Read(buffer, 0, buffer.Length);
						if (readLength == 0)
						{
							break;
						}
						outputZipStream.Write(buffer, 0, readLength);
					}
					// Finish writes the entry trailer and the zip's central directory; without it
					// the bytes copied below would not form a complete archive.
					outputZipStream.Finish();
					outputZipStream.Flush();

					var compressed = new byte[outputStream.Length];
					// Copies only Length bytes from the possibly larger backing buffer.
					Array.Copy(outputStream.GetBuffer(), 0L, compressed, 0L, outputStream.Length);
					return compressed;
				}
			}
		}

		public override byte[] Decompress(byte[] source)
		{
		    var buffer = new byte[BufferSize];
			using (var targetStream = new MemoryStream())
			{
				var writer = new BinaryWriter(targetStream);
				using (var sourceStream = new MemoryStream(source))
				{
					var zipInputStream = new ZipInputStream(sourceStream);
					// GetNextEntry must run before Read because it positions the stream at the
					// entry's data; the returned entry object is not used.
					zipInputStream.GetNextEntry();
					while (true)
					{
						var readLength = zipInputStream.Read(buffer, 0, buffer.Length);
						if (readLength == 0)
						{
							break;
						}
						writer.Write(buffer, 0, readLength);
					}
					// Length, not capacity, sizes the result: 10 written bytes in a 256-byte
					// backing buffer give a 10-byte array.
					var decompressed = new byte[targetStream.Length];
					Array.Copy(targetStream.GetBuffer(), 0L, decompressed, 0L, targetStream.Length);
					return decompressed;
				}
			}
		}

		public override void Compress(Stream source, Stream target)
		{
			using (var reader = new BinaryReader(source))
			{
				using (var outputZipStream = new ZipOutputStream(target))
				{
					var zipEntry = new ZipEntry("file")
					{
						DateTime = DateTime.UtcNow,
						Size = source.Length,
						CompressionMethod = CompressionMethod.Deflated
					};
					outputZipStream.PutNextEntry(zipEntry);
					// The whole source is read into memory at once rather than in BufferSize
					// chunks, with source.Length cast to int for both the read and the write.
					var readLength = reader.ReadBytes((int) source.Length);
					outputZipStream.Write(readLength, 0, (int) source.Length);
					// Closes target when the zip stream is disposed.
					outputZipStream.Finish();
				}
			}
		}

		public override void Decompress(Stream source, Stream target)
		{
			var buffer = new byte[BufferSize];
			using (var inputZipStream = new ZipInputStream(source))
			{
				inputZipStream.GetNextEntry();
				while (true)
				{
					var readLength = inputZipStream.Read(buffer, 0, buffer.Length);
					if (readLength == 0)
					{
						break;
					}
					target.Write(buffer, 0, readLength);
				}
			}
		}
	}
}
