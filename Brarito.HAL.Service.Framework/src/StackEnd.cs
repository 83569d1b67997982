/*
 * Names the two stack ends; Bottom is 0, Top is 1.
 */
namespace Brarito.HAL.Service.Framework
{
    public enum StackEnd
    {
        Bottom,
        Top
    }
}
