/*
 * Declares asynchronous encryption and decryption of strings. Each has an overload that takes a
 * ConfigurationEncryptionType, and that enum has one member, EncryptType1.
 */
using System.Threading.Tasks;

namespace KioskClientService.API.Services.Encryption
{
    public enum ConfigurationEncryptionType
    {
        EncryptType1
    }
    public interface IEncryptionService
    {
        Task<string> Encrypt(string plainText);
        Task<string> Encrypt(ConfigurationEncryptionType encryptionType, string plainText);

        Task<string> Decrypt(string ciphertext);
        Task<string> Decrypt(ConfigurationEncryptionType encryptionType, string cipherText);
    }
}
