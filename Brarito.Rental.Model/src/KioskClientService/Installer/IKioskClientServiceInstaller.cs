/*
 * Installer lookups: the ops market for one kiosk, then pending states, the banners in a state,
 * and the kiosks in a state and banner.
 */
namespace Brarito.Rental.Model.KioskClientService.Installer
{
    public interface IKioskClientServiceInstaller
    {
        OpsMarketResponse GetOpsMarketForKiosk(int kioskId);

        PendingBannersResponse GetPendingBannersForState(int stateId);

        PendingKiosksResponse GetPendingKiosksForStateAndBanner(int stateId, int bannerId);

        PendingStatesResponse GetPendingStates();
    }
}
