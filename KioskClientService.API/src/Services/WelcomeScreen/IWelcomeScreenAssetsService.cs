/*
 * Contract for the welcome screen asset service: read the active local assets, clear the cache,
 * fetch metadata, or run the timed refresh.
 */
using KioskClientService.API.App;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.WelcomeScreen
{
    public interface IWelcomeScreenAssetsService
    {
        Task<GetWelcomeScreenAssetsResponse> GetActiveAssets();
        bool DeleteCache();
        Task<SyncWelcomeScreenAssetsResponse> SyncAssets();
        Task<SyncWelcomeScreenAssetsResponse> RefreshIfNeeded();
    }
}
