using System;
using System.Security;
using System.Security.Cryptography;
using System.Text;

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

        /// <summary>
        /// A card part's hash as the reservations hold it: SHA-256 of the SHA-256 of its UTF-8
        /// bytes, in Base64 (the card BIN hash of a reservation request is made the same way).
        /// </summary>
        public static string GenerateHash(string value)
        {
            using (SHA256 sha = SHA256.Create())
                return Convert.ToBase64String(sha.ComputeHash(sha.ComputeHash(Encoding.UTF8.GetBytes(value))));
        }
    }
}
