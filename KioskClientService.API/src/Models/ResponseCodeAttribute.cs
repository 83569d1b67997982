/*
 * Maps enum fields to string codes. GetCodeFromEnum finds the field named by the value's ToString
 * on type T and returns the Name of its first ResponseCodeAttribute, or null when the field or the
 * attribute is absent. Further attributes allowed by AllowMultiple are ignored.
 */
using System;
using System.Linq;

namespace KioskClientService.API.Models
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class ResponseCodeAttribute : Attribute
    {
        public string Name { get; set; }
        public static string GetCodeFromEnum<T>(object enumValue)
        {
            var enumType = typeof(T);
            var memInfo = enumType?.GetMember(enumValue?.ToString());
            var enumMember = memInfo?.FirstOrDefault(m => m.DeclaringType == enumType);
            var valueAttributes =
                enumMember?.GetCustomAttributes(typeof(ResponseCodeAttribute), false);
            if (valueAttributes?.Count() <= 0) return null;
            return (valueAttributes?[0] as ResponseCodeAttribute)?.Name;
        }

    }
}
