/*
 * Tracks one current kiosk session and starts and ends the ad session alongside it.
 * CreateKioskSession must run first: it replaces the stored session and attaches the injected
 * configuration. GetCurrentKioskSessionConfiguration then returns that configuration, and
 * StartUserInteraction stamps the session with a type and a start time. End logs and ends the ad
 * session but keeps the stored session.
 */
using KioskClientService.API.Ads;
using KioskClientService.API.App;
using KioskClientService.API.Services.Configuration;
using Microsoft.Extensions.Logging;
using System.Net;

namespace KioskClientService.API.Services.Session
{
    public class SessionService : ISessionService
    {
        /// <summary>
        /// Static, so every SessionService instance shares the session and it outlives any single
        /// request scope.
        /// </summary>
        private static IKioskSession _kioskSession;
        private readonly ILogger<SessionService> _logger;
        private readonly IAdService _adService;
        private readonly IKioskConfiguration _kioskConfiguration;

        public SessionService(ILogger<SessionService> logger, IAdService adService, IOptionsSnapshotKioskConfiguration kioskConfiguration)
        {
            _logger = logger;
            _adService = adService;
            _kioskConfiguration = kioskConfiguration;
        }

        public KioskConfigurationResponse GetCurrentKioskSessionConfiguration()
        {
            var response = new KioskConfigurationResponse { KioskConfiguration = _kioskSession?.Configuration };
            // Null when no session has been created or the session has no configuration; the
            // response then reports 404 Not Found.
            if (response.KioskConfiguration == null)
            {
                response.StatusCode = HttpStatusCode.NotFound;
            }

            return response;
        }

        public ApplicationResponse CreateKioskSession(System.Guid kioskSessionId)
        {
            var response = new ApplicationResponse();

            // Replaces any earlier session outright.
            _kioskSession = new KioskSession { KioskSessionId = kioskSessionId };
            _logger?.LogInfoWithSource($"Creating KioskSession with id {_kioskSession?.KioskSessionId} with KioskConfiguration version {_kioskConfiguration?.ConfigurationVersion}");
            _kioskSession.Configuration = _kioskConfiguration;

            return response;
        }

        public ApplicationResponse StartUserInteraction(SessionType sessionType)
        {
            var response = new ApplicationResponse();

            if (_kioskSession != null)
            {
                _kioskSession.SessionType = sessionType;
                _kioskSession.UserInteractionStarted = System.DateTime.Now;
                _logger?.LogInfoWithSource($"Starting User interaction for KioskSession id {_kioskSession?.KioskSessionId} with SessionType:{sessionType}");
            }
            else
            {
                _logger?.LogErrorWithSource($"KioskSession has not been created");
                response.StatusCode = 500;
            }

            // Runs in both branches, so the ad session starts even when no kiosk session exists
            // and the response carries 500.
            _adService.StartSession();

            return response;
        }

        public ApplicationResponse End()
        {
            // The stored session is not cleared, so a later StartUserInteraction still finds the
            // same session.
            _logger?.LogInfoWithSource($"Ending KioskSession with id {_kioskSession?.KioskSessionId}");
            _adService.EndSession();
            return new ApplicationResponse();
        }
    }
}
