// Stand-in for Jayrock.Json.Conversion.JsonConvert (Jayrock JSON library, not served): Import reads JSON text into
// an object of the given type, here through Newtonsoft.Json.
using System;

namespace Jayrock.Json.Conversion
{
    public static class JsonConvert
    {
        public static object Import(Type type, string text)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject(text, type);
        }
    }
}
