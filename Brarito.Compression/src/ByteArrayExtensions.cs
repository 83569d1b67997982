/*
 * Extension methods that compress or decompress a byte array given a CompressionType. Each call
 * gets a new algorithm instance from CompressionAlgorithm.GetAlgorithm.
 */
namespace Brarito.Compression
{
    public static class ByteArrayExtensions
    {
        public static byte[] Compress(this byte[] buffer, CompressionType type)
        {
            return CompressionAlgorithm.GetAlgorithm(type).Compress(buffer);
        }

        public static byte[] Decompress(this byte[] buffer, CompressionType type)
        {
            return CompressionAlgorithm.GetAlgorithm(type).Decompress(buffer);
        }
    }
}
