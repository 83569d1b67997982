using Newtonsoft.Json;

namespace Brarito.Core
{
    public static class ObjectExtensions
    {
        public static string ToJson(this object source)
        {
            return JsonConvert.SerializeObject(source);
        }
    }
}
