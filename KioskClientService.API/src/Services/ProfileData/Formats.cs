/*
 * Disc formats stored as bytes. _4KUHD is pinned to 19, so codes 3 to 18 are unnamed here.
 */
namespace KioskClientService.API.Services.ProfileData
{
    public enum Formats : byte
    {
        NotSet = 0,
        DVD = 1,
        Bluray = 2,
        _4KUHD = 19,
    }
}
