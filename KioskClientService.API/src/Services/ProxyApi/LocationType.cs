/*
 * Location type. The default value 0 is Outdoor.
 */
namespace KioskClientService.API.Services.ProxyApi
{
    public enum LocationType
    {
        Outdoor,
        Indoor,
    }
}
