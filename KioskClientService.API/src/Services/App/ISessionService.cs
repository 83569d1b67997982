/*
 * Contract for starting a session of a given type and for ending a session, each returning an
 * ApplicationResponse.
 */
using KioskClientService.API.App;

namespace KioskClientService.API.Services.App
{
    public interface ISessionService
    {
        ApplicationResponse Start(SessionType sessionType);
        ApplicationResponse End();
    }

    public enum SessionType
    {
        None = 0,
        Browse = 1,
        Pickup = 2,
        Return = 3
    }
}
