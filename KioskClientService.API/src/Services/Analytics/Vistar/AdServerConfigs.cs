/*
 * Holds the enabled flag, base URL and optional timeout for the ad server client, on top of the
 * inherited cloud client settings.
 */
using KioskClientService.API.Services.Configuration;

namespace KioskClientService.API.Services.Analytics.Vistar
{
    public class AdServerConfigs : KioskCloudClientConfiguration
    {
        public bool Enabled
        {
            get; set;
        }

        public string Url
        {
            get; set;
        }
        public int? Timeout
        {
            get; set;
        }
    }
}
