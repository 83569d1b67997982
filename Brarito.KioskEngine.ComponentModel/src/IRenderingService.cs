/*
 * Gives the active scene and finds other scenes by name.
 */
namespace Brarito.KioskEngine.ComponentModel
{
    public interface IRenderingService
    {
        IScene ActiveScene { get; }
        IScene GetScene(string name);
    }
}
