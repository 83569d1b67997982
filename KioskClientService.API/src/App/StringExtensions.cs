/*
 * String helpers for hashing, masking values for logs, encrypting to and decrypting from base64,
 * and truncating.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace KioskClientService.API.App
{
    public static class StringExtensions
    {
        public static string ToSHA512Hash(this string input)
        {
            using (var hash = SHA512.Create())
            {
                var byteArray = hash.ComputeHash(Encoding.UTF8.GetBytes(input));
                // Produces 128 lowercase hex characters, two for each hash byte.
                return BitConverter.ToString(byteArray).Replace("-", "").ToLower();
            }
        }

        public static string MaskLogValue(this string source, int visibleChars)
        {
            if (string.IsNullOrEmpty(source))
            {
                return "null";
            }

            // Keeps only the last visibleChars characters, e.g. "123456789" with 4 becomes
            // "XXXXX6789". A string no longer than visibleChars comes back unchanged.
            return string.Empty.PadRight(Math.Max(0, source.Length - visibleChars), 'X') + source.Substring(Math.Max(0, source.Length - visibleChars));
        }

        public static string EncryptToBase64(this string source)
        {
            // Encrypts the UTF-8 bytes and then base64-encodes them; DecryptFromBase64 undoes
            // these steps in reverse order.
            return Encoding.UTF8.GetBytes(source).Encrypt().ToBase64();
        }

        public static string DecryptFromBase64(this string source)
        {
            return Encoding.UTF8.GetString(source.Base64ToBytes().Decrypt());
        }

        public static byte[] Base64ToBytes(this string source)
        {
            // Invalid base64 input throws a FormatException.
            return Convert.FromBase64String(source);
        }

        /// <summary>
        /// Keeps the first length characters and appends "...", so the result is length + 3
        /// characters long; a shorter (or null) source is returned as it is.
        /// </summary>
        public static string EllipseAt(this string source, int length)
        {
            return source == null || source.Length <= length ? source : source.Substring(0, length) + "...";
        }
    }
}
