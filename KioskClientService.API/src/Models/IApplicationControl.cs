using KioskClientService.API.App;

namespace KioskClientService.API.Models
{
    /// <summary>
    /// Allows Client API to control certain functions of the software service
    /// </summary>
    public interface IApplicationControl
    {
        /// <summary>
        /// Is there currently a valid reason that shutdown should not occur
        /// </summary>
        /// <param name="shutDownReason"></param>
        /// <returns></returns>
        bool CanShutDown(ShutDownReason shutDownReason);
        
        /// <summary>
        /// Perform any cleanup operations and then shutdown the software service
        /// </summary>
        /// <param name="forceShutdown"></param>
        /// <param name="shutDownReason"></param>
        /// <returns></returns>
        bool ShutDown(bool forceShutdown, ShutDownReason shutDownReason = ShutDownReason.None);

        /// <summary>
        /// The client service has polled if shutdown is possible, and has a reply.
        /// True means that shutdown can be undertaken.
        /// False means that shutdown should be deferred.
        /// </summary>
        /// <param name="clientAllowsShutDown"></param>
        void SetCanShutDownClientResponse(bool clientAllowsShutDown);
    }
}
