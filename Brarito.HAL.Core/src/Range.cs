/*
 * A pair of integer bounds, set once in the constructor.
 */
namespace Brarito.HAL.Core
{
    public class Range
    {
        public Range(int start, int end)
        {
            Start = start;
            End = end;
        }

        public int Start { get; private set; }

        public int End { get; private set; }
    }
}
