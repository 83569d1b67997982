/*
 * Account source. Numbering starts at 1, so the value 0 has no name.
 */
namespace KioskClientService.API.Services.ProxyApi
{
    public enum AccountSourceType : int
    {
        General = 1,
        Starz = 2,
    }
}
