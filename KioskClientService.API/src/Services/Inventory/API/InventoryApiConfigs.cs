/*
 * Holds inventory API settings: a Url, an optional Timeout, and the inherited configuration with
 * its auth header name set to x-api-key.
 */
using KioskClientService.API.Services.Configuration;

namespace KioskClientService.API.Services.Inventory.API
{
    public class InventoryApiConfigs : KioskCloudClientConfiguration
    {
        public InventoryApiConfigs(): base()
        {
            // This runs after the base constructor, so it replaces whatever value the base set for
            // AuthHeader.
            this.AuthHeader = "x-api-key";
        }
        public string Url { get; set; }

        public int? Timeout { get; set; }
    }
}
