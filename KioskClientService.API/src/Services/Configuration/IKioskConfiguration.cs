using KioskClientService.API.App;
using KioskClientService.API.Services.Campaigns;

namespace KioskClientService.API.Services.Configuration
{
    /// <summary>
    /// Combined Client API configuration interface from various
    /// service parameter locations.
    ///
    /// Originally KioskConfiguration was a static class, shared by everyone. This
    /// is a hard start to re-engineer in the conversion from .net core 2 to 3. Replicating
    /// this as an injected interface will greatly allow  other services to start to pick up this
    /// more versatile DI pattern.
    ///
    /// Order of precedence is:
    ///
    /// 1) AppConfigConfiguration
    /// 2) Environment variables SERVER_CLIENTS, SERVER_VISTAR, SERVER_PROXY
    /// 3) Values in appsettings.json
    ///
    /// To prevent a circular dependency between this
    /// service and the store service, store related properties do not contain a value
    /// when instantiated.  Those are added later via app configuration injection.
    /// </summary>
    public interface IKioskConfiguration
    {
        /// <summary>
        /// Version of the currently loaded configuration.
        /// </summary>
        long ConfigurationVersion { get; }

        /// <summary>
        /// Passing null logs with default parameters.
        /// </summary>
        void Log(ConfigLogParameters loggingParameters = null);

        /// <summary>
        /// Configuration settings for Campaigns
        /// </summary>
        CampaignConfiguration Campaigns { get; }

        /// <summary>
        /// Configuration settings for Assets
        /// </summary>
        AssetsConfiguration Assets { get; }

        /// <summary>
        /// Configuration settings for KioskClient.Ads
        /// </summary>
        KioskClientAds KioskClientAds { get; }

        /// <summary>
        /// Configuration settings for KioskClient.Default
        /// </summary>
        KioskClientDefault KioskClientDefault { get; }

        /// <summary>
        /// Configuration settings for KioskClient.ProxyAPI
        /// </summary>
        KioskClientProxyApi KioskClientProxyApi { get; }

        /// <summary>
        /// Configuration settings for KioskClient.Subscription
        /// </summary>
        KioskClientSubscription KioskClientSubscriptions { get; }

        /// <summary>
        /// Configuration settings for DeviceService
        /// </summary>
        DeviceServiceConfiguration DeviceService { get; }

        /// <summary>
        /// Configuration settings for Browse
        /// </summary>
        BrowseConfiguration Browse { get; }

        /// <summary>
        /// Configuration settings for CMS
        /// </summary>
        CMSConfiguration CMS { get; }

        /// <summary>
        /// Configuration settings for ProfileData
        /// </summary>
        ProfileDataConfiguration ProfileData { get; }

        /// <summary>
        /// Configuration settings for MarketingGeneral
        /// </summary>
        MarketingGeneralConfiguration MarketingGeneral { get; }

        /// <summary>
        /// Configuration settings for MarketingAd
        /// </summary>
        MarketingAdConfiguration MarketingAd { get; }

        /// <summary>
        /// Configuration settings for MarketingReturn
        /// </summary>
        MarketingReturnConfiguration MarketingReturn { get; }

        /// <summary>
        /// Configuration settings for ABTesting
        /// </summary>
        ABTestingConfiguration ABTesting { get; }


        /// <summary>
        /// Configuration settings for KioskHealth
        /// </summary>
        KioskHealthConfiguration KioskHealth { get; }

        /// <summary>
        /// Configuration settings for Pricing
        /// </summary>
        PricingConfiguration Pricing { get; }

        /// <summary>
        /// Configuration settings for TestData
        /// </summary>
        TestData TestData { get; }

        /// <summary>
        /// Configuration settings for MarketingWelcomeScreen
        /// </summary>
        MarketingWelcomeScreen MarketingWelcomeScreen { get; }
    }
}
