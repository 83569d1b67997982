/*
 * Implements CompressionAlgorithm with the BZip2 streams from SharpZipLib, for whole arrays and
 * for stream-to-stream use. Each method pushes data through a 1,024,000-byte buffer in a loop that
 * stops when a read returns 0. The array methods wrap the input in a MemoryStream and collect the
 * output in another one. The stream methods read from the caller's source and write into the
 * caller's target.
 */
using System.IO;
namespace Brarito.Compression
{
	public class BZip2CompressionAlgorithm : CompressionAlgorithm
	{
		/// <summary>
		/// Chunk size for each read and write pass. Every call allocates its own buffer of this
		/// size.
		/// </summary>
		private const int BufferSize = 1024000;

		/// <summary>
		/// Whole-array BZip2; the copy is taken once the BZip2 stream is closed and its last block
		/// written.
		/// </summary>
		public override byte[] Compress(byte[] source)
		{
			using (var sourceStream = new MemoryStream(source))
			{
				var reader = new BinaryReader(sourceStream);
				using (var result = new MemoryStream())
				{
					var pBuffer = new byte[BufferSize];
					using (var pBZip2 = new ICSharpCode.SharpZipLib.BZip2.BZip2OutputStream(result))
					{
						while(true)
						{
							var pReadLength = reader.Read(pBuffer, 0, pBuffer.Length);
							if (pReadLength == 0)
							{
								break;
							}
							pBZip2.Write(pBuffer, 0, pReadLength);
						}
						// The final block is written only on close; ToArray still reads the closed result.
						pBZip2.Close();
						return result.ToArray();
					}
				}
			}
		}

		/// <summary>
		/// Reads until the BZip2 stream returns 0, which marks the end of the compressed data.
		/// </summary>
		public override byte[] Decompress(byte[] source)
		{
			using (var result = new MemoryStream())
			{
				var writer = new BinaryWriter(result);
				using (var sourceStream = new MemoryStream(source))
				{
					var buffer = new byte[BufferSize];
					using (var pBZip2 = new ICSharpCode.SharpZipLib.BZip2.BZip2InputStream(sourceStream))
					{
						while(true)
						{
							var num = pBZip2.Read(buffer, 0, buffer.Length);
							if (num == 0)
							{
								break;
							}
							writer.Write(buffer, 0, num);
						}
						// GetBuffer returns the stream's internal array, which can be longer than
						// the data written. Copying only result.Length bytes keeps the slack out:
						// for example, 10 written bytes give a 10-byte array.
						var decompressed = new byte[result.Length];
						System.Array.Copy(result.GetBuffer(), 0L, decompressed, 0L, result.Length);
						return decompressed;
					}
				}
			}
		}

		public override void Compress(Stream source, Stream target)
		{
			var buffer = new byte[BufferSize];
			// Disposing the BinaryReader also closes source, so the caller cannot reuse it after
			// this call.
			using (var reader = new BinaryReader(source))
			{
				using (var pBZip2Steam = new ICSharpCode.SharpZipLib.BZip2.BZip2OutputStream(target))
				{
					while (true)
					{
						var bytesRead = reader.Read(buffer, 0, buffer.Length);
						if (bytesRead == 0)
						{
							break;
						}
						pBZip2Steam.Write(buffer, 0, bytesRead);
					}
					// Flushing does not end the BZip2 data. The closing block is written when the
					// using block disposes pBZip2Steam.
					pBZip2Steam.Flush();
				}
			}
		}

		public override void Decompress(Stream source, Stream target)
		{
			var buffer = new byte[BufferSize];
			using (var pBZip2 = new ICSharpCode.SharpZipLib.BZip2.BZip2InputStream(source))
			{
				while (true)
				{
					var num = pBZip2.Read(buffer, 0, buffer.Length);
					if (num == 0)
					{
						break;
					}
					target.Write(buffer, 0, num);
				}
			}
		}
	}
}
