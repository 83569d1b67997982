/*
 * Ad providers that can be named; Default is the zero value.
 */
namespace KioskClientService.API.Services.Ads.AdServer
{
    public enum AdProviderName
    {
        Default,
        Vistar,
        PlaceExchange,
        Sony,
        Test
    }
}
