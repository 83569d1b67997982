using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Brarito.Core
{
    public static class StringExtensions
    {
        public static T ToObject<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static Dictionary<string, object> ToDictionary(this string json)
        {
            return JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
        }

        public static string ToPrettyJson(this string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return json;
            }
            try
            {
                return JToken.Parse(json).ToString(Formatting.Indented);
            }
            catch (JsonReaderException)
            {
                return json;
            }
        }

        public static Type ToType(this string typeName)
        {
            return Type.GetType(typeName, false, true);
        }
    }
}
