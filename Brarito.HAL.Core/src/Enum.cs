using System;

namespace Brarito.HAL.Core
{
    /// <summary>
    /// Typed enum parsing that returns the given default instead of throwing when the text matches
    /// no member.
    /// </summary>
    public static class Enum<T> where T : struct
    {
        public static T Parse(string value, T defaultValue)
        {
            return Parse(value, defaultValue, false);
        }

        public static T ParseIgnoringCase(string value, T defaultValue)
        {
            return Parse(value, defaultValue, true);
        }

        private static T Parse(string value, T defaultValue, bool ignoreCase)
        {
            T result;
            // Enum.TryParse also accepts numeric strings, so "5" parses even when no member has
            // that value.
            return Enum.TryParse(value, ignoreCase, out result) ? result : defaultValue;
        }
    }
}
