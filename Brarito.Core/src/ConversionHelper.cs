using System;
using System.Globalization;

namespace Brarito.Core
{
    public static class ConversionHelper
    {
        /// <summary>
        /// Converts a value to type; enum names (also "A, B" for flags) are matched without case.
        /// </summary>
        public static object ChangeType(object value, Type type)
        {
            Type underlying = Nullable.GetUnderlyingType(type);
            if (value == null || value is DBNull)
                return type.IsValueType && underlying == null ? Activator.CreateInstance(type) : null;
            Type target = underlying ?? type;
            if (target.IsEnum)
                return value is string ? Enum.Parse(target, (string)value, true) : Enum.ToObject(target, value);
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }
}
