namespace Brarito.KioskEngine.ComponentModel
{
    /// <summary>
    /// Objects kept by name for the engine's lifetime.
    /// </summary>
    public interface IObjectCacheService
    {
        T GetObject<T>(string name);
    }
}
