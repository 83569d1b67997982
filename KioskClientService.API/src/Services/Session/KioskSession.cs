/*
 * In-memory state of one kiosk session. Created is stamped at construction, and
 * UserInteractionStarted keeps its default value until SessionService.StartUserInteraction sets
 * it.
 */
using KioskClientService.API.Services.Configuration;
using System;

namespace KioskClientService.API.Services.Session
{
    public class KioskSession : IKioskSession
    {
        public Guid KioskSessionId { get; set; }
        public DateTime Created { get; set; } = DateTime.Now;
        public DateTime UserInteractionStarted { get; set; }
        public IKioskConfiguration Configuration { get; set; }
        public SessionType SessionType { get; set; }
    }
}
