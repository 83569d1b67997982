namespace Brarito.Core
{
    public static class EncryptionHelper
    {
        public static string Encrypt(string value)
        {
            return value == null ? null : value.EncryptToBase64();
        }
    }
}
