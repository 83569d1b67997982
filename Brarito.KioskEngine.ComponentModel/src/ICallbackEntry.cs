/*
 * A named action queued to ICallbackService to be run later.
 */
namespace Brarito.KioskEngine.ComponentModel
{
    public interface ICallbackEntry
    {
        string Name { get; }
        void Invoke();
    }
}
