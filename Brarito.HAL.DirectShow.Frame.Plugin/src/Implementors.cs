/*
 * Three named choices of implementation: Legacy, Slim and Slim_v2.
 */
namespace Brarito.HAL.DirectShow.Frame.Plugin
{
    internal enum Implementors
    {
        Legacy,
        Slim,
        Slim_v2
    }
}
