/*
 * Response from GetActiveAssets: it starts as 200 OK, the service fills the get-only list,
 * EnableAssetsSync echoes the configuration flag, and Scrub reports only that flag and the list
 * count.
 */
using KioskClientService.API.App;
using System.Collections.Generic;
using System.Net;

namespace KioskClientService.API.Services.WelcomeScreen
{
    public class GetWelcomeScreenAssetsResponse : ApiBaseResponse, IMessageScrub
    {
        public List<GetWelcomeScreenAsset> WelcomeScreenAssets { get; } = new List<GetWelcomeScreenAsset>();
        public GetWelcomeScreenAssetsResponse() : base(HttpStatusCode.OK)
        {
        }

        public bool EnableAssetsSync { get; set; }

        public override object Scrub()
        {
            return $"EnabledAssetsSync={EnableAssetsSync}, WelcomeScreenAssets Count={WelcomeScreenAssets.Count}";
        }
    }
}
