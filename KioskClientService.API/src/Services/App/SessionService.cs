/*
 * Starts and ends kiosk sessions by forwarding to the ad service's StartSession and EndSession,
 * returning a new ApplicationResponse each time; the session type is only written to the log.
 */
using KioskClientService.API.Ads;
using KioskClientService.API.App;
using KioskClientService.API.Services.Configuration;
using Microsoft.Extensions.Logging;

namespace KioskClientService.API.Services.App
{
    public class SessionService : ISessionService
    {
        ILogger<SessionService> _logger = null;
        IAdService _adService = null;
        public SessionService(ILogger<SessionService> logger, IAdService adService, IApplicationConfiguration config)
        {
            _logger = logger;
            _adService = adService;
        }

        public ApplicationResponse Start(SessionType sessionType)
        {
            // The null-conditional call skips logging when no logger was injected, while the ad
            // service call below runs either way.
            _logger?.LogInfoWithSource($"SessionType:{sessionType}", "Start");

            _adService.StartSession();

            return new ApplicationResponse();
        }

        public ApplicationResponse End()
        {
            _adService.EndSession();

            return new ApplicationResponse();
        }
    }
}
