using System;

namespace Brarito.Core
{
    public static class Enum<T> where T : struct
    {
        /// <summary>
        /// Returns defaultValue when value names no member.
        /// </summary>
        public static T ParseIgnoringCase(string value, T defaultValue)
        {
            T result;
            return Enum.TryParse(value, true, out result) ? result : defaultValue;
        }
    }
}
