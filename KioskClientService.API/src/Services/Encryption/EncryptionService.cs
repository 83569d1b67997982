/*
 * Wraps the EncryptToBase64 and DecryptFromBase64 string extensions in completed tasks. The
 * one-argument overloads pass EncryptType1 on, and the two-argument overloads do not read the
 * type.
 */
using System.Threading.Tasks;
using KioskClientService.API.App;

namespace KioskClientService.API.Services.Encryption
{
    /// <summary>
    /// Encrypts to Base64 text with this machine's keys; EncryptType1 is the only type.
    /// </summary>
    public class EncryptionService : IEncryptionService
    {
        public Task<string> Encrypt(string plainText)
        {
            return Encrypt(ConfigurationEncryptionType.EncryptType1, plainText);
        }

        public Task<string> Encrypt(ConfigurationEncryptionType encryptionType, string plainText)
        {
            // The work runs synchronously, so an exception from the extension is thrown by this
            // call itself rather than stored in the returned task.
            return Task.FromResult(plainText.EncryptToBase64());
        }

        public Task<string> Decrypt(string ciphertext)
        {
            return Decrypt(ConfigurationEncryptionType.EncryptType1, ciphertext);
        }

        public Task<string> Decrypt(ConfigurationEncryptionType encryptionType, string cipherText)
        {
            return Task.FromResult(cipherText.DecryptFromBase64());
        }
    }
}
