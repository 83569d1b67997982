/*
 * Wraps four GET endpoints under the installer path of the kiosk client service. Each method
 * builds a URL from the inherited base URL and the integer ids it is given, then calls the
 * inherited ExecuteWebRequest with a 20000 timeout and returns the deserialized Response from the
 * wrapper. The methods share no state.
 */
using System;

namespace Brarito.Rental.Services.KioskClientService.Installer
{
    public class KioskClientServiceInstaller : BaseKioskClientService, Model.KioskClientService.Installer.IKioskClientServiceInstaller
    {
        #region Constructor
        /// <summary>
        /// Path segment placed between the base URL and each endpoint name.
        /// </summary>
        private const string _apiPath = "api/installer";
        #endregion
        #region IKioskClientServiceInstaller implementation

        public Model.KioskClientService.Installer.OpsMarketResponse GetOpsMarketForKiosk(int kioskId)
        {
            var url = $"{KioskClientServiceBaseUrl}/{_apiPath}/getopsmarket?kioskid={kioskId}";
            return ExecuteWebRequest<Model.KioskClientService.Installer.OpsMarketResponse>(new Uri(url), method: "GET", timeout: 20000).Response;
        }

        public Model.KioskClientService.Installer.PendingBannersResponse GetPendingBannersForState(int stateId)
        {
            var url = $"{KioskClientServiceBaseUrl}/{_apiPath}/getpendingbanners?stateid={stateId}";
            return ExecuteWebRequest<Model.KioskClientService.Installer.PendingBannersResponse>(new Uri(url), method: "GET", timeout: 20000).Response;
        }

        /// <summary>
        /// Both ids travel in the query string, as stateid and bannerid.
        /// </summary>
        public Model.KioskClientService.Installer.PendingKiosksResponse GetPendingKiosksForStateAndBanner(int stateId, int bannerId)
        {
            var url = $"{KioskClientServiceBaseUrl}/{_apiPath}/getpendingkiosks?stateid={stateId}&bannerid={bannerId}";
            return ExecuteWebRequest<Model.KioskClientService.Installer.PendingKiosksResponse>(new Uri(url), method: "GET", timeout: 20000).Response;
        }

        public Model.KioskClientService.Installer.PendingStatesResponse GetPendingStates()
        {
            // This call writes the installer prefix out literally instead of using _apiPath, so
            // changing the constant alone does not move this endpoint.
            return ExecuteWebRequest<Model.KioskClientService.Installer.PendingStatesResponse>(new Uri($"{KioskClientServiceBaseUrl}/api/installer/getpendingstates"), method: "GET", timeout: 20000).Response;
        }

        #endregion
    }
}
