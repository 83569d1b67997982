using System;
using System.Globalization;

namespace Brarito.Core
{
    public static class ConversionHelper
    {
        public static object ChangeType(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum)
            {
                var text = value as string;
                return text != null ? System.Enum.Parse(type, text, true) : System.Enum.ToObject(type, value);
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
