using Brarito.HAL.Controller.Framework;

namespace Brarito.HAL.Script.Framework
{
    internal static class ControllerModeExtensions
    {
        extension(ControllerMode)
        {
            /// <summary>
            /// This part's name for the controller framework's emulated mode (no hardware).
            /// </summary>
            internal static ControllerMode Tester { get { return ControllerMode.Emulated; } }
        }
    }
}
