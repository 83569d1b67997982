/*
 * Converts a value to a type, handling null, DBNull, nullable and enum targets before falling back
 * to Convert.ChangeType.
 */
using System;

namespace Brarito.HAL.Core
{
    public static class ConversionHelper
    {
        public static object ChangeType(object value, Type type)
        {
            Type underlying = Nullable.GetUnderlyingType(type);
            if (value == null || value is DBNull)
                return type.IsValueType && underlying == null ? Activator.CreateInstance(type) : null;
            Type target = underlying ?? type;
            if (target.IsEnum)
                return value is string ? Enum.Parse(target, (string)value, true) : Enum.ToObject(target, value);
            return Convert.ChangeType(value, target);
        }
    }
}
