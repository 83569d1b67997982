/*
 * Names the schemes that CompressionAlgorithm.GetAlgorithm maps to implementations.
 */
namespace Brarito.Compression
{
	public enum CompressionType
	{
		None,
		GZip,
		Zip,
		BZip2,
		LZMA,
	}
}
