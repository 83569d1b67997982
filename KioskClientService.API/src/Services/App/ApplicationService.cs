/*
 * Forwards application start, end and view-change notifications to the ad service and returns new,
 * empty response objects. It keeps no state of its own beyond the injected logger and ad service.
 */
using Serilog;
using System.Threading.Tasks;
using KioskClientService.API.Ads;
using KioskClientService.API.App;
using KioskClientService.API.Services.Campaigns;
using KioskClientService.API.Services.ProxyApi;
using KioskClientService.API.Services.Configuration;
using KioskClientService.API.Services.TestData;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace KioskClientService.API.Services.App
{
    public class ApplicationService : IApplicationService
    {
        private ILogger<ApplicationService> _logger;
        private IAdService _adService;
        
        public ApplicationService(ILogger<ApplicationService> logger, IAdService adService)
        {
            _logger = logger;
            _adService = adService;
        }

        public async Task<ApplicationResponse> Start()
        {
            await _adService?.StartApplication();
            return new ApplicationResponse();
        }

        public async Task<ApplicationResponse> End()
        {
            await _adService.EndApplication();
            return new ApplicationResponse();
        }

        /// <summary>
        /// Asks the ad service for ads only when the event names a target view. A null ToView still
        /// yields a ViewShowResponse, so callers cannot tell the two cases apart.
        /// </summary>
        public async Task<ViewShowResponse> ViewChangedEvent(ViewStateChangedEvent e)
        {
            if (e.ToView != null)
            {
                await _adService.GetAds(e.ToView, true);
            }

            return new ViewShowResponse();
        }
	}
}
