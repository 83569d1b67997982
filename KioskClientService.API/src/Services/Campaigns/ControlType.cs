/*
 * Kind of campaign control, serialised by name; NotSet is the zero default.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace KioskClientService.API.Services.Campaigns
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ControlType
    {
        NotSet,
        StartAsset,
        Carousel
    }
}
