/*
 * Result of the sync and refresh calls; it starts as 200 OK and carries no payload.
 */
using KioskClientService.API.App;
using System.Net;

namespace KioskClientService.API.Services.WelcomeScreen
{
    public class SyncWelcomeScreenAssetsResponse : ApiBaseResponse
    {
        public SyncWelcomeScreenAssetsResponse() : base(HttpStatusCode.OK)
        {
        }
    }
}
