/*
 * Status-200 response carrying an operations market and a server name; its constructor sets
 * nothing else.
 */
using KioskClientService.API.App;

namespace KioskClientService.API.Models.InstallerModels
{
    public class OpsMarketResponse : BaseResponse
    {
        public OpsMarketResponse() : base(200)
        {
        }

        public string OpsMarket { get; set; }

        public string KaseyaServer { get; set; }
    }
}
