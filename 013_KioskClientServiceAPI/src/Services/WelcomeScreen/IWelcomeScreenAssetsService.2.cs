using System.Threading.Tasks;

namespace KioskClientService.API.Services.WelcomeScreen
{
    public interface IWelcomeScreenAssetsService
    {
        Task<GetWelcomeScreenAssetsResponse> GetActiveAssets();
        Task<SyncWelcomeScreenAssetsResponse> SyncAssets();
        Task<SyncWelcomeScreenAssetsResponse> RefreshIfNeeded();
        /// <summary>
        /// The bool result reports the outcome; the controller discards it.
        /// </summary>
        bool DeleteCache();
    }
}
