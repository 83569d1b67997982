/*
 * Scheduled job that runs the welcome screen refresh. Each Invoke checks the configuration flag
 * and, when assets sync is enabled, hands off to RefreshIfNeeded, which decides whether anything
 * is actually fetched.
 */
using Coravel.Invocable;
using KioskClientService.API.Services.Configuration;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.WelcomeScreen
{
    public class WelcomeScreenAssetsJob : IInvocable
    {
        private ILogger<WelcomeScreenAssetsJob> _logger;
        private readonly IWelcomeScreenAssetsService _welcomeScreenAssetService;
        private readonly IOptionsSnapshotKioskConfiguration _configuration;

        public WelcomeScreenAssetsJob(ILogger<WelcomeScreenAssetsJob> logger,
            IWelcomeScreenAssetsService planogramService,
            IOptionsSnapshotKioskConfiguration configuration)
        {
            _logger = logger;
            _welcomeScreenAssetService = planogramService;
            _configuration = configuration;
        }

        public async Task Invoke()
        {
            if (!_configuration.MarketingWelcomeScreen.EnableAssetsSync)
            {
                _logger.LogInfoWithSource("Welcome Screen Assets sync is not enabled");
                return;
            }

            // The returned response is not examined, because RefreshIfNeeded catches and logs its
            // own exceptions.
            await _welcomeScreenAssetService.RefreshIfNeeded();
        }
    }
}
