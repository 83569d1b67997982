/*
 * Declares the state of a kiosk session: its id, creation time, interaction start time,
 * configuration and session type, all settable.
 */
using KioskClientService.API.Services.Configuration;
using System;

namespace KioskClientService.API.Services.Session
{
    public interface IKioskSession
    {
        Guid KioskSessionId { get; set; }
        DateTime Created { get; set; }
        DateTime UserInteractionStarted { get; set; }
        IKioskConfiguration Configuration { get; set; }
        SessionType SessionType { get; set; }
    }
}
