using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Brarito.Core
{
    public static class StringExtensions
    {
        /// <summary>
        /// Objects in the JSON come out as Dictionary&lt;string, object&gt; and arrays as ArrayList
        /// where T leaves the type open; null or empty JSON gives default(T).
        /// </summary>
        public static T ToObject<T>(this string json)
        {
            return string.IsNullOrEmpty(json) ? default(T) : JavaScriptConverterRegistry.Instance.GetSerializer().Deserialize<T>(json);
        }

        public static Dictionary<string, object> ToDictionary(this string json)
        {
            return json.ToObject<Dictionary<string, object>>();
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

        public static string RemoveString(this string value, string remove)
        {
            return value.Replace(remove, string.Empty);
        }

        public static string CheckNotAvailable(this string value)
        {
            return string.IsNullOrEmpty(value) ? "N/A" : value;
        }

        /// <summary>
        /// GZip of the UTF-8 bytes, as Base64.
        /// </summary>
        public static string CompressString(this string value)
        {
            using (var output = new MemoryStream())
            {
                using (var gzip = new GZipStream(output, CompressionMode.Compress))
                {
                    var bytes = Encoding.UTF8.GetBytes(value);
                    gzip.Write(bytes, 0, bytes.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }

        /// <summary>
        /// Encrypted with the data protection keys of this kiosk's user, so only this kiosk can decrypt.
        /// </summary>
        public static string EncryptToBase64(this string source)
        {
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(source), null, DataProtectionScope.CurrentUser));
        }
    }
}
