/*
 * Kiosk screens an ad can be requested for; the attribute makes JSON carry each value's name, not
 * its number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace KioskClientService.API.Ads
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum AdLocation
    {
        Unknown,
        Welcome,
        TitleDetail,
        TALRONOR,
        ZipCode,
        Pickup,
        Return,
        EmailNotification,
        Vending,
        PleaseWait,
        Multiple
    }
}
