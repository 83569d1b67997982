/*
 * Decides on and carries out application shutdown. The client's last answer is stored and
 * consulted by CanShutDown. ShutDown stops the host through IHostApplicationLifetime.
 */
using KioskClientService.API.Models;
using Microsoft.Extensions.Hosting;

namespace KioskClientService.API
{
    /// <summary>
    /// Shutdown goes ahead unless the client's last answer deferred it, or when forced.
    /// </summary>
    public class ApplicationControl : IApplicationControl
    {
        private readonly IHostApplicationLifetime _lifetime;
        /// <summary>
        /// Starts as true, so shutdown is allowed until a client answer says otherwise.
        /// </summary>
        private bool _clientAllowsShutDown = true;

        public ApplicationControl(IHostApplicationLifetime lifetime)
        {
            _lifetime = lifetime;
        }

        /// <summary>
        /// The reason is not consulted; the result depends only on the stored client flag.
        /// </summary>
        public bool CanShutDown(ShutDownReason shutDownReason)
        {
            return _clientAllowsShutDown;
        }

        public bool ShutDown(bool forceShutdown, ShutDownReason shutDownReason = ShutDownReason.None)
        {
            // A forced shutdown skips the client check entirely.
            if (!forceShutdown && !CanShutDown(shutDownReason))
            {
                return false;
            }

            _lifetime.StopApplication();
            return true;
        }

        public void SetCanShutDownClientResponse(bool clientAllowsShutDown)
        {
            _clientAllowsShutDown = clientAllowsShutDown;
        }
    }
}
