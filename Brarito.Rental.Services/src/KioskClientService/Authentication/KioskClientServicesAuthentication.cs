/*
 * Posts an authentication request to the kiosk endpoint and returns the decoded response, or null
 * when no result came back; no logging is done here.
 */
using System;
using Brarito.Rental.Model.KioskClientService.Authentication;
using Brarito.Rental.Services.App;

namespace Brarito.Rental.Services.KioskClientService.Authentication
{
    public class KioskClientServicesAuthentication : BaseKioskClientService, IKioskClientServiceAuthentication
    {
        private const string _apiPath = "api/kiosk";

        public AuthenticateResponse Authenticate(AuthenticateRequest request)
        {
            var parameters = new Uri(KioskClientServiceBaseUrl + "/api/kiosk/authenticate");
            var execute = ExecuteWebRequest<AuthenticateResponse>(parameters, request, "POST", 20000);
            return execute?.Response;
        }
    }
}
