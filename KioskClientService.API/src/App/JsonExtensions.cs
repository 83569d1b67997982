/*
 * Serializes any object to JSON with null properties left out, either indented for readable logs
 * or compact on one line. BaseResponse and its subclasses use these methods for Scrub.
 */
using Newtonsoft.Json;

namespace KioskClientService.API.App
{
    public static class JsonExtensions
    {

        public static string ToJsonIndented(this object obj)
        {
            var objstring = JsonConvert.SerializeObject(obj, formatting: Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            return objstring;
        }
        public static string ToJson(this object obj)
        {
            var objstring = JsonConvert.SerializeObject(obj, formatting: Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            return objstring;
        }
    }
}
