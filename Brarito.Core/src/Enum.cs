using System;

namespace Brarito.Core
{
    public static class Enum<T> where T : struct
    {
        public static T ParseIgnoringCase(string value, T defaultValue)
        {
            T result;
            return System.Enum.TryParse(value, true, out result) ? result : defaultValue;
        }
    }
}
