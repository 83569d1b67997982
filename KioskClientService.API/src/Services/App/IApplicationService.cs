using System.Threading.Tasks;
using KioskClientService.API.App;
using KioskClientService.API.Services.Ads;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.Extensions.Logging;
using Serilog;

namespace KioskClientService.API.Services.App
{
    /// <summary>
    /// Wrapper for managing the applications current state
    /// </summary>
    public interface IApplicationService
    {
        /// <summary>
        /// Called when the controller starts
        /// </summary>
        /// <returns></returns>
        Task<ApplicationResponse> Start();
        
        /// <summary>
        /// Called when the controller ends
        /// </summary>
        /// <returns></returns>
        Task<ApplicationResponse> End();

        /// <summary>
        /// Called for when the client detects a view change.
        /// Handles State and PoPToken changes based on the view.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        Task<ViewShowResponse> ViewChangedEvent(ViewStateChangedEvent e);
    }
}
