using System.Collections.Generic;
using System.Linq;

namespace Brarito.Core
{
    public static class ObjectExtensions
    {
        public static string ToJson(this object source)
        {
            return JavaScriptConverterRegistry.Instance.GetSerializer().Serialize(source);
        }

        /// <summary>
        /// The public readable properties of source by name.
        /// </summary>
        public static Dictionary<string, object> ToDictionary(this object source)
        {
            return source.GetType().GetProperties()
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .ToDictionary(p => p.Name, p => p.GetValue(source, null));
        }
    }
}
