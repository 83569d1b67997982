/*
 * Collects setting-name constants whose values equal their identifiers, grouped by the backend or
 * feature they configure: inventory, transactions, ads and Vistar, the ad server, the kiosk data
 * service, product reels, proxy, customer profile and subscription plans. Code passing these as
 * names depends on the string value, so renaming a constant's identifier is harmless but editing
 * its value changes which configuration entry is named.
 */
namespace KioskClientService.API.Services.Configuration
{
    public static class KioskClientSettings
    {
        /// <summary>
        /// Inventory, Transaction, Proxy and CustomerProfile each have Url, Timeout and Key names;
        /// ProductReels has only Url and Timeout.
        /// </summary>
        public const string InventoryApiUrl = "InventoryApiUrl";
        public const string InventoryApiTimeout = "InventoryApiTimeout";
        public const string InventoryApiKey = "InventoryApiKey";
        public const string ProductGroupSortOrderType = "ProductGroupSortOrderType";
        public const string TransactionApiUrl = "TransactionApiUrl";
        public const string TransactionApiTimeout = "TransactionApiTimeout";
        public const string TransactionApiKey = "TransactionApiKey";
        public const string ReturnPromoCheckTimeout = "ReturnPromoCheckTimeout";
        public const string PricingActive = "PricingActive";
        public const string PlanogramSyncEnabled = "PlanogramSyncEnabled";
        public const string AdsActive = "AdsActive";
        public const string AdsToPreload = "AdsToPreload";
        public const string AdsToPreloadByView = "AdsToPreloadByView";
        /// <summary>
        /// Vistar entries carry a network id besides the URL, timeout and key.
        /// </summary>
        public const string VistarUrl = "VistarUrl";
        public const string VistarTimeout = "VistarTimeout";
        public const string VistarNetworkId = "VistarNetworkId";
        public const string VistarAPIKey = "VistarAPIKey";
        /// <summary>
        /// AdServer and KioskDataService names share the same five suffixes; their Enabled, Url and
        /// Timeout entries parallel the properties of AdServerConfigs and KioskDataServiceConfigs.
        /// </summary>
        public const string AdServerEnabled = "AdServerEnabled";
        public const string AdServerUrl = "AdServerUrl";
        public const string AdServerAPIKey = "AdServerAPIKey";
        public const string AdServerTimeout = "AdServerTimeout";
        public const string AdServerAuthHeader = "AdServerAuthHeader";
        public const string KioskDataServiceEnabled = "KioskDataServiceEnabled";
        public const string KioskDataServiceUrl = "KioskDataServiceUrl";
        public const string KioskDataServiceAPIKey = "KioskDataServiceAPIKey";
        public const string KioskDataServiceTimeout = "KioskDataServiceTimeout";
        public const string KioskDataServiceAuthHeader = "KioskDataServiceAuthHeader";
        public const string ProductReelsApiUrl = "ProductReelsApiUrl";
        public const string ProductReelsApiTimeout = "ProductReelsApiTimeout";
        /// <summary>
        /// BraritoPlus uses the same trio in Url, Key, Timeout order.
        /// </summary>
        public const string BraritoPlusApiUrl = "BraritoPlusApiUrl";
        public const string BraritoPlusApiKey = "BraritoPlusApiKey";
        public const string BraritoPlusApiTimeout = "BraritoPlusApiTimeout";
        public const string MoreLikeThisDataRefreshFrequency = "MoreLikeThisDataRefreshFrequency";
        public const string TestDataEnabled = "TestDataEnabled";
        public const string ProxyApiUrl = "ProxyApiUrl";
        public const string ProxyApiTimeout = "ProxyApiTimeout";
        public const string ProxyApiKey = "ProxyApiKey";
        public const string SubscriptionPlansActive = "SubscriptionPlansActive";
        public const string BrowseStarzSubscriptionPlan = "BrowseStarzSubscriptionPlan";
        public const string MyBagStarzSubscriptionPlan = "MyBagStarzSubscriptionPlan";
        public const string CustomerProfileApiUrl = "CustomerProfileApiUrl";
        public const string CustomerProfileApiTimeout = "CustomerProfileApiTimeout";
        public const string CustomerProfileApiKey = "CustomerProfileApiKey";

    }
}
