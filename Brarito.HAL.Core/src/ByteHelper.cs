/*
 * Linear search for a byte, returning its first position, or -1 when it is absent or the array is
 * empty.
 */
namespace Brarito.HAL.Core
{
    public static class ByteHelper
    {
        public static int IndexOf(byte[] bytes, byte value)
        {
            for (int i = 0; i < bytes.Length; i++)
            {
                if (bytes[i] == value)
                    return i;
            }
            return -1;
        }
    }
}
