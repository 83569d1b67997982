/*
 * Declares the session lifecycle: create a session with a given id, start user interaction of a
 * given type, end it, and read its configuration.
 */
using KioskClientService.API.App;
using KioskClientService.API.Services.Configuration;
using System;

namespace KioskClientService.API.Services.Session
{
    public interface ISessionService
    {
        ApplicationResponse CreateKioskSession(Guid sessionId);
        ApplicationResponse StartUserInteraction(SessionType sessionType);
        ApplicationResponse End();
        KioskConfigurationResponse GetCurrentKioskSessionConfiguration();
    }
}
