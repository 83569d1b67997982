/*
 * Defines the shared contract for the compression schemes: compress and decompress, each for whole
 * arrays and for streams. A factory creates a new concrete instance for each CompressionType.
 */
using System.IO;
namespace Brarito.Compression
{
	public abstract class CompressionAlgorithm
	{
		public static CompressionAlgorithm GetAlgorithm(CompressionType type)
		{
			switch (type)
			{
			case CompressionType.None:
				return new NullCompressionAlgorithm();
			case CompressionType.GZip:
				return new GZipCompressionAlgorithm();
			case CompressionType.LZMA:
				return new LzmaCompressionAlgorithm();
			case CompressionType.BZip2:
				return new BZip2CompressionAlgorithm();
			case CompressionType.Zip:
				return new ZipCompressionAlgorithm();
			// Any value outside the enum, such as (CompressionType)99, gets the pass-through
			// algorithm instead of an exception.
			default:
				return new NullCompressionAlgorithm();
			}
		}

		public abstract byte[] Compress(byte[] source);

		public abstract byte[] Decompress(byte[] source);

		public abstract void Compress(Stream source, Stream target);

		public abstract void Decompress(Stream source, Stream target);
	}
}
