/*
 * Result of a planogram sync, which stays at status OK unless the sync records an error.
 */
using KioskClientService.API.App;
using System.Net;

namespace KioskClientService.API.Services.Planograms
{
    public class SyncPlanogramsResponse : ApiBaseResponse
    {
        public SyncPlanogramsResponse() : base(HttpStatusCode.OK)
        {
        }
    }
}
