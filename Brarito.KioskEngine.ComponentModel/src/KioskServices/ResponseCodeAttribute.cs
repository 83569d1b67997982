using System;
using System.Linq;
using System.Reflection;

namespace Brarito.KioskEngine.ComponentModel.KioskServices
{
    /// <summary>
    /// The error code a server gives for an enum field. A field without the attribute answers to its own name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class ResponseCodeAttribute : Attribute
    {
        public string Name { get; set; }

        /// <summary>
        /// The value of the enum (or nullable enum) type whose field carries the code; null when none does.
        /// </summary>
        public static object GetFieldsForResponseCode(Type enumType, string code)
        {
            Type type = Nullable.GetUnderlyingType(enumType) ?? enumType;
            FieldInfo field = type.GetFields(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(f =>
            {
                ResponseCodeAttribute[] codes = (ResponseCodeAttribute[])f.GetCustomAttributes(typeof(ResponseCodeAttribute), false);
                return codes.Length > 0 ? codes.Any(c => c.Name == code) : f.Name == code;
            });
            return field?.GetValue(null);
        }
    }
}
