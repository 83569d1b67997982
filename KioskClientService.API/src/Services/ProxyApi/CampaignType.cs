/*
 * Campaign placements, serialized as names such as "InCart". NotSet is 0.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace KioskClientService.API.Services.ProxyApi
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum CampaignType : byte
    {
        NotSet = 0,
        StartScreen = 1,
        InCart = 2,
    }
}
