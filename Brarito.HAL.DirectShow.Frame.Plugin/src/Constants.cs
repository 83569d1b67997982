/*
 * Integer values that LegacyService swaps atomically to mark whether a snap awaits a frame.
 */
namespace Brarito.HAL.DirectShow.Frame.Plugin
{
    internal static class Constants
    {
        internal static int NotRunning = 0;
        internal static int Running = 1;
    }
}
