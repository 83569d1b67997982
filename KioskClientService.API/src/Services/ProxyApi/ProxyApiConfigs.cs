/*
 * Settings for the proxy API client; the constructor sets the inherited AuthHeader to x-api-key,
 * and both timeouts are optional.
 */
using KioskClientService.API.Services.Configuration;

namespace KioskClientService.API.Services.ProxyApi
{
    public class ProxyApiConfigs : KioskCloudClientConfiguration
    {
        public ProxyApiConfigs() => AuthHeader = "x-api-key";

        public string Url { get; set; }

        public int? Timeout { get; set; }

        public int? UpdateAccountTimeout { get; set; }
    }
}
