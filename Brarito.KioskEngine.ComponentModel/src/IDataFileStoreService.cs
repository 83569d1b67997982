using System.Collections.Generic;

namespace Brarito.KioskEngine.ComponentModel
{
    /// <summary>
    /// Objects kept one file each in a folder, named by key with the store's extension; a file that
    /// can't be read is renamed to the corrupt extension.
    /// </summary>
    public interface IDataFileStoreService
    {
        void Initialize(string name, string path, string extension, string corruptExtension, bool createPath);

        bool Set(string key, object value);

        bool Get<T>(string key, out T value);

        IEnumerable<string> GetKeys();

        bool Delete(string key);
    }
}
