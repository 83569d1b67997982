/*
 * A scheduled Coravel invocable that refreshes campaigns, together with the DI registration that
 * wires it up. Each run checks the kiosk configuration, and the campaign service decides whether a
 * refresh is due.
 */
using System.Threading.Tasks;
using Coravel.Invocable;
using KioskClientService.API.Services.Assets;
using KioskClientService.API.Services.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace KioskClientService.API.Services.Campaigns
{
    /// <summary>
    /// Refreshes the campaigns when their refresh time has come, while the campaign job is active.
    /// </summary>
    public class CampaignJob : IInvocable
    {
        private readonly ICampaignService _campaignService;
        private readonly IOptionsSnapshotKioskConfiguration _kioskConfiguration;

        public CampaignJob(ICampaignService campaignService, IOptionsSnapshotKioskConfiguration kioskConfiguration)
        {
            _campaignService = campaignService;
            _kioskConfiguration = kioskConfiguration;
        }

        /// <summary>
        /// When Campaigns.JobActive is false the run does nothing. Otherwise, whether anything is
        /// actually refreshed is left to RefreshIfNeeded.
        /// </summary>
        public async Task Invoke()
        {
            if (_kioskConfiguration.Campaigns.JobActive)
            {
                await _campaignService.RefreshIfNeeded();
            }
        }
    }

    public static class CampaignServiceExtensions
    {
        /// <summary>
        /// Registers the asset service first, then the job and the campaign service as scoped, so
        /// each DI scope gets its own instances.
        /// </summary>
        public static IServiceCollection AddCampaignService(this IServiceCollection services)
        {
            services.AddAssetsService();
            services.AddScoped<CampaignJob>();
            return services.AddScoped<ICampaignService, CampaignService>();
        }
    }
}
