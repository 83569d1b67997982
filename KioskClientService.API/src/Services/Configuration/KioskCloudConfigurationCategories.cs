/*
 * Groups kiosk settings into category classes derived from BaseCategorySetting. Each is a property
 * bag whose initializers give the value used when the loaded configuration leaves that property
 * unset. Some classes carry a Category attribute naming their group, and secret-bearing strings
 * such as API keys and network ids are marked with MaskLogValue(VisibleChars = 4).
 */
using System.ComponentModel.DataAnnotations;

namespace KioskClientService.API.Services.Configuration
{
    [Category(Name = "Campaigns")]
    public class CampaignConfiguration : BaseCategorySetting
    {
        /// <summary>
        /// JobActive and the two screen flags default to true, so these campaign features stay on
        /// unless configuration turns them off.
        /// </summary>
        public bool JobActive { get; set; } = true;
        public int RefreshInterval { get; set; } = 30;
        public bool InCartsActive { get; set; } = true;
        public bool StartScreensActive { get; set; } = true;
        public int PromoCodeCacheTTLMinutes { get; set; } = 60;
        
    }

    [Category(Name = "Assets")]
    public class AssetsConfiguration : BaseCategorySetting, IAssetsConfiguration
    {
        public int LifespanDays { get; set; } = 60;
    }

    public class KioskClientAds : BaseCategorySetting
    {
        public bool AdsActive { get; set; } = true;
        /// <summary>
        /// AdAnalyticsActive has no initializer, so it is false unless configured, unlike
        /// AdsActive.
        /// </summary>
        public bool AdAnalyticsActive { get; set; }
        public string VistarUrl { get; set; }
        [MaskLogValue(VisibleChars = 4)]
        public string VistarNetworkId { get; set; }
        [MaskLogValue(VisibleChars = 4)]
        public string VistarAPIKey { get; set; }
        public int VistarTimeout { get; set; } = 5000;
        public bool AdServerEnabled { get; set; } = true;
        /// <summary>
        /// The default address is the local machine, so without configuration the ad server is
        /// expected to run on the kiosk itself.
        /// </summary>
        public string AdServerUrl { get; set; } = "http://localhost:5005/api";
        [MaskLogValue(VisibleChars = 4)]
        public string AdServerAPIKey { get; set; }
        public int AdServerTimeout { get; set; } = 20000;
        public string AdServerAuthHeader { get; set; } = "x-api-key";
    }
        
    public class KioskClientDefault : BaseCategorySetting
    {
        public string KioskDataServiceUrl { get; set; }
        [MaskLogValue(VisibleChars = 4)]
        public string KioskDataServiceAPIKey { get; set; }
        public int KioskDataServiceTimeout { get; set; } = 20000;
        /// <summary>
        /// The default is the name of the standard HTTP Authorization header.
        /// </summary>
        [MaskLogValue(VisibleChars = 4)]
        public string KioskDataServiceAuthHeader { get; set; } = "Authorization";
        public string ProductReelsApiUrl { get; set; }
        public int ProductReelsApiTimeout { get; set; } = 60000;
        public int MoreLikeThisDataRefreshFrequency { get; set; } = 7;
        public string InventoryApiUrl { get; set; }
        [MaskLogValue(VisibleChars = 4)]
        public string InventoryApiKey { get; set; }
        public int InventoryApiTimeout { get; set; } = 60000;
        /// <summary>
        /// ProductGroupSortOrderType has no initializer, so it is 0 unless configured.
        /// </summary>
        public int ProductGroupSortOrderType { get; set; }
        public string TransactionApiUrl { get; set; }
        [MaskLogValue(VisibleChars = 4)]
        public string TransactionApiKey { get; set; }
        public int TransactionApiTimeout { get; set; } = 60000;
        public int ReturnPromoCheckTimeout { get; set; } = 8000;
        public bool PricingActive { get; set; } = true;
        public bool PlanogramSyncEnabled { get; set; } = true;
    }

    public class KioskClientProxyApi : BaseCategorySetting
    {
        public string ProxyApiUrl { get; set; }
        [MaskLogValue(VisibleChars = 4)]
        public string ProxyApiKey { get; set; }
        public int ProxyApiTimeout { get; set; } = 60000;
    }

    public class KioskClientSubscription : BaseCategorySetting
    {
        /// <summary>
        /// None of the subscription settings has an initializer, so the feature is off and both
        /// plan strings are null unless configured.
        /// </summary>
        public bool SubscriptionPlansActive { get; set; }
        public string BrowseStarzSubscriptionPlan { get; set; }
        public string MyBagStarzSubscriptionPlan { get; set; }
    }

    [Category(Name = "ProfileData")]
    public class ProfileDataConfiguration : BaseCategorySetting
    {
        /// <summary>
        /// Defaults to false, so profile data updates stay off unless enabled.
        /// </summary>
        public bool ProfileDataUpdateEnabled { get; set; }
    }
}
