/*
 * What a start asset points at, serialised by name. None is the third value, not the default.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace KioskClientService.API.Services.Campaigns
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum AssetTarget
    {
        ProductGroupId,
        PromoCode,
        None,
        BrowseFilter
    }
}
