/*
 * Declares the signatures of idle, activation, mouse click and key press handlers, and a service
 * that keeps such handlers under caller-chosen names. It can remove them one at a time or clear
 * each kind, and can also perform clicks and key strokes itself.
 */
namespace Brarito.KioskEngine.ComponentModel
{
    public delegate void IdleEventHandler();

    public delegate void ActivatedEventHandler();

    /// <summary>
    /// The handler receives the click position as x and y.
    /// </summary>
    public delegate void MouseClickHandler(int x, int y);

    public delegate void KeyPressHandler(string key);

    /// <summary>
    /// Named handlers for the input events of the kiosk window.
    /// </summary>
    public interface IInputService
    {
        /// <summary>
        /// Handlers are kept under the name given here, and RemoveIdleHandler takes that same name
        /// to drop the handler.
        /// </summary>
        void RegisterIdleHandler(string name, IdleEventHandler handler);
        void RemoveIdleHandler(string name);
        void ClearIdleHandlers();
        void RegisterActivatedHandler(string name, ActivatedEventHandler handler);
        void RemoveActivatedHandler(string name);
        void ClearActivatedHandlers();
        void RegisterMouseClickHandler(string name, MouseClickHandler handler);
        void RemoveMouseClickHandler(string name);
        void ClearMouseClickHandlers();
        void RegisterMouseDoubleClickHandler(string name, MouseClickHandler handler);
        void ClearMouseDoubleClickHandlers();
        void RegisterKeyPressHandler(string name, KeyPressHandler handler);
        void RemoveKeyPressHandler(string name);
        void ClearKeyPressHandlers();
        void PerformSingleClick();
        void PerformDoubleClick();
        void SimulateKeyStrokes(string keys);
    }
}
