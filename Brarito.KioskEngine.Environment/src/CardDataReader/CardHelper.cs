using System.Security;

namespace Brarito.KioskEngine.Environment.CardDataReader
{
    public static partial class CardHelper
    {
        /// <summary>
        /// The text as a read-only SecureString.
        /// </summary>
        public static SecureString CopyToSecure(string value)
        {
            SecureString secure = new SecureString();
            foreach (char c in value)
                secure.AppendChar(c);
            secure.MakeReadOnly();
            return secure;
        }
    }
}
