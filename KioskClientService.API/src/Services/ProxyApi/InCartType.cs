/*
 * In-cart offer kinds, serialized by name. The default value 0 is RentOneGetFixedOff.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace KioskClientService.API.Services.ProxyApi
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum InCartType : byte
    {
        RentOneGetFixedOff = 0,
        FirstNightFree = 1
    }
}
