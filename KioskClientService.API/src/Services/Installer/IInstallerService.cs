/*
 * Declares lookups used during installation: pending states, banners in a state, kiosks in a state
 * and banner, and a kiosk's ops market.
 */
using System.Threading.Tasks;
using KioskClientService.API.Models.InstallerModels;

namespace KioskClientService.API.Services.Installer
{
    public interface IInstallerService
    {
        Task<OpsMarketResponse> GetOpsMarket(int kioskid);
        Task<PendingBannersResponse> GetPendingBanners(int stateid);
        Task<PendingKiosksResponse> GetPendingKiosks(short stateid, int bannerId);
        Task<PendingStatesResponse> GetPendingStates();
    }
}
