/*
 * Implements CompressionAlgorithm with the GZip streams from SharpZipLib, in the same way as the
 * BZip2 version. A 1,024,000-byte buffer is filled and drained until a read returns 0. Both
 * compress methods call Finish before the output is used or disposed. Both decompress methods pass
 * the buffer length as the internal buffer size of the GZip input stream.
 */
using System.IO;
namespace Brarito.Compression
{
	public class GZipCompressionAlgorithm : CompressionAlgorithm
	{
		private const int BufferSize = 1024000;

		public override byte[] Compress(byte[] source)
		{
			using (var sourceStream = new MemoryStream(source))
			{
				var reader = new BinaryReader(sourceStream);
				using (var outputStream = new MemoryStream())
				{
					var buffer = new byte[BufferSize];
					using (var gzipStream = new ICSharpCode.SharpZipLib.GZip.GZipOutputStream(outputStream))
					{
						while (true)
						{
							var readLength = reader.Read(buffer, 0, buffer.Length);
							if (readLength == 0)
								break;

							gzipStream.Write(buffer, 0, readLength);
						}

						// Finish writes the remaining deflate data and the GZip trailer, which
						// holds the CRC-32 and the length. Without this call, outputStream would
						// be copied while it is still incomplete.
						gzipStream.Finish();
						// Copies only outputStream.Length bytes, because GetBuffer can return a
						// larger backing array.
						var compressed = new byte[outputStream.Length];
						System.Array.Copy(outputStream.GetBuffer(), 0L, compressed, 0L, outputStream.Length);
						return compressed;
					}
				}
			}
		}

		public override byte[] Decompress(byte[] source)
		{
			using (var targetStream = new MemoryStream())
			{
				var writer = new BinaryWriter(targetStream);
				using (var sourceStream = new MemoryStream(source))
				{
					var buffer = new byte[BufferSize];
					// The second argument sizes the stream's own read buffer to match the copy
					// buffer.
					using (var gzipStream = new ICSharpCode.SharpZipLib.GZip.GZipInputStream(sourceStream, buffer.Length))
					{
						while (true)
						{
							var readLength = gzipStream.Read(buffer, 0, buffer.Length);
							if (readLength == 0)
								break;

							writer.Write(buffer, 0, readLength);
						}

						// Same trimmed copy as in Compress: only the bytes actually written leave
						// the method.
						var decompressed = new byte[targetStream.Length];
						System.Array.Copy(targetStream.GetBuffer(), 0L, decompressed, 0L, targetStream.Length);
						return decompressed;
					}
				}
			}
		}

		public override void Compress(Stream source, Stream target)
		{
			using (var reader = new BinaryReader(source))
			{
				var buffer = new byte[BufferSize];
				using (var gzipStream = new ICSharpCode.SharpZipLib.GZip.GZipOutputStream(target))
				{
					while (true)
					{
						var readLength = reader.Read(buffer, 0, buffer.Length);
						if (readLength == 0)
							break;

						gzipStream.Write(buffer, 0, readLength);
					}

					// Ends the GZip data before the using block disposes the stream.
					gzipStream.Finish();
				}
			}
		}

		public override void Decompress(Stream source, Stream target)
		{
			var buffer = new byte[BufferSize];
			using (var gzipStream = new ICSharpCode.SharpZipLib.GZip.GZipInputStream(source, buffer.Length))
			{
				while (true)
				{
					var readLength = gzipStream.Read(buffer, 0, buffer.Length);
					if (readLength == 0)
						break;

					// target receives the bytes as they are decoded. It is neither flushed nor
					// closed here.
					target.Write(buffer, 0, readLength);
				}
			}
		}
	}
}
