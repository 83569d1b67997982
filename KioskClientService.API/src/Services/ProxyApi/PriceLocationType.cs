/*
 * Price location scope. The default value 0 is None.
 */
namespace KioskClientService.API.Services.ProxyApi
{
    public enum PriceLocationType
    {
        None,
        All,
        Kiosk,
        Banner,
        Market,
        State,
    }
}
