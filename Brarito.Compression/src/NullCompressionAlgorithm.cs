/*
 * Pass-through algorithm, used for None and for unknown types. The array methods return the same
 * array instance rather than a copy, so changing the result also changes the input. The stream
 * methods copy source to target in 4,096-byte chunks until a read returns 0.
 */
using System.IO;
namespace Brarito.Compression
{
	public class NullCompressionAlgorithm : CompressionAlgorithm
	{
		public override byte[] Compress(byte[] source)
		{
			return source;
		}

		public override byte[] Decompress(byte[] source)
		{
			return source;
		}

		public override void Compress(Stream source, Stream target)
		{
			var buffer = new byte[4096];
			var count = source.Read(buffer, 0, buffer.Length);
			while (count > 0)
			{
				target.Write(buffer, 0, count);
				count = source.Read(buffer, 0, buffer.Length);
			}
		}

		public override void Decompress(Stream source, Stream target)
		{
			var buffer = new byte[4096];
			var count = source.Read(buffer, 0, buffer.Length);
			while (count > 0)
			{
				target.Write(buffer, 0, count);
				count = source.Read(buffer, 0, buffer.Length);
			}
		}
	}
}
