namespace Brarito.KioskEngine.ComponentModel
{
    /// <summary>
    /// The engine's local HTTP API (028's APIService): Initialize starts serving it.
    /// </summary>
    public interface IApiService
    {
        void Initialize();
    }
}
