/*
 * Cached byte content, fetched by cache type and name.
 */
namespace Brarito.KioskEngine.ComponentModel
{
    public enum DataCacheType
    {
        Application
    }

    public interface IDataCacheService
    {
        byte[] GetContent(DataCacheType type, string name);
    }
}
