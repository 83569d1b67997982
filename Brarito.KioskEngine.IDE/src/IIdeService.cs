namespace Brarito.KioskEngine.IDE
{
    /// <summary>
    /// Registered while the engine runs with its development window.
    /// </summary>
    public interface IIdeService
    {
    }
}
