/*
 * Settings for the transaction API client; the constructor sets the inherited AuthHeader to
 * x-api-key, and both timeouts are optional.
 */
using KioskClientService.API.Services.Configuration;

namespace KioskClientService.API.Services.Transaction.API
{
    public class TransactionApiConfigs : KioskCloudClientConfiguration
    {
        public TransactionApiConfigs() => AuthHeader = "x-api-key";

        public string Url { get; set; }
        public int? Timeout { get; set; }
        public int? ReturnPromoCheckTimeout { get; set; }
    }
}
