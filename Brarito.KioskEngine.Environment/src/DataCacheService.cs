using System.IO;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.KioskEngine.Environment
{
    /// <summary>
    /// The data the kiosk keeps downloaded: the file Cache\type\name under the engine's data folder.
    /// </summary>
    public class DataCacheService : IDataCacheService
    {
        private readonly string m_folder;

        public DataCacheService(string dataPath)
        {
            m_folder = Path.Combine(dataPath, "Cache");
        }

        /// <summary>
        /// The file's bytes, or null when there is no such file.
        /// </summary>
        public byte[] GetContent(DataCacheType type, string name)
        {
            string file = Path.Combine(m_folder, type.ToString(), name ?? string.Empty);
            return File.Exists(file) ? File.ReadAllBytes(file) : null;
        }
    }
}
