/*
 * Session kinds. None is 0, so an unset value reads as None.
 */
namespace KioskClientService.API.Services.Session
{
    public enum SessionType
    {
        None = 0,
        Browse = 1,
        Pickup = 2,
        Return = 3,
    }
}
