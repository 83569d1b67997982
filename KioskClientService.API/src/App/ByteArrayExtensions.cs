/*
 * Byte-array extensions built on ASP.NET Core data protection. Encrypt and Decrypt go through one
 * shared protector, and ToBase64 turns the bytes into text.
 */
using System;
using KioskClientService.API.Services.Encryption;
using Microsoft.AspNetCore.DataProtection;

namespace KioskClientService.API.App
{
    /// <summary>
    /// Encryption with this machine's data protection keys, so only this kiosk can decrypt.
    /// </summary>
    public static class ByteArrayExtensions
    {
        /// <summary>
        /// The application name and the purpose string together select the keys. Unprotect accepts
        /// only data protected with the same pair, so changing either one makes bytes encrypted
        /// earlier unreadable.
        /// </summary>
        private static readonly IDataProtector Protector = DataProtectionProvider.Create("KioskClientService.API")
            .CreateProtector(nameof(ConfigurationEncryptionType.EncryptType1));

        public static byte[] Encrypt(this byte[] source)
        {
            return Protector.Protect(source);
        }

        public static byte[] Decrypt(this byte[] source)
        {
            return Protector.Unprotect(source);
        }

        public static string ToBase64(this byte[] source)
        {
            return Convert.ToBase64String(source);
        }
    }
}
