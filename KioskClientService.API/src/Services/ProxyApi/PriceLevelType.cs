/*
 * Price levels. FourKUHD is pinned to 6, so the value 5 is unnamed, and its Description reads "4K
 * UHD".
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel;

namespace KioskClientService.API.Services.ProxyApi
{
    public enum PriceLevelType
    {
        None,
        Title,
        Dvd,
        Bluray,
        Games,
        [Description("4K UHD")]
        FourKUHD = 6,
    }
}
