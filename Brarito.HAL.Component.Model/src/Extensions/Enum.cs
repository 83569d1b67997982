/*
 * Forwards case-insensitive enum parsing, with a default value, to Core's Enum helper.
 */
namespace Brarito.HAL.Component.Model.Extensions
{
    public static class Enum<T> where T : struct
    {
        public static T ParseIgnoringCase(string value, T defaultValue)
        {
            return Core.Enum<T>.ParseIgnoringCase(value, defaultValue);
        }
    }
}
