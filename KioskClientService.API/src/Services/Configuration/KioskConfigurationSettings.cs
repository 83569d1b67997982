/*
 * Holds the kiosk configuration as plain settable classes. A top-level settings object carries a
 * version number and one property per category, and each category class derives from
 * BaseCategorySetting. Several categories add no members of their own. The marketing ad, kiosk
 * health and pricing categories carry timing values, and their initializers supply the defaults
 * whenever the bound section leaves a value out. KioskConfigurationResponse pairs the API's base
 * response fields with an IKioskConfiguration.
 */
namespace KioskClientService.API.Services.Configuration
{
    /// <summary>
    /// Bound from the "KioskConfigurationSettings" section: the configuration version and one
    /// sub-section per category, named as the IKioskConfiguration property that exposes it.
    /// </summary>
    public class KioskConfigurationSettings
    {
        public long ConfigurationVersion { get; set; }
        public CampaignConfiguration Campaigns { get; set; }
        public AssetsConfiguration Assets { get; set; }
        public KioskClientAds KioskClientAds { get; set; }
        public KioskClientDefault KioskClientDefault { get; set; }
        public KioskClientProxyApi KioskClientProxyApi { get; set; }
        public KioskClientSubscription KioskClientSubscriptions { get; set; }
        public DeviceServiceConfiguration DeviceService { get; set; }
        public BrowseConfiguration Browse { get; set; }
        public CMSConfiguration CMS { get; set; }
        public ProfileDataConfiguration ProfileData { get; set; }
        public MarketingGeneralConfiguration MarketingGeneral { get; set; }
        public MarketingAdConfiguration MarketingAd { get; set; }
        public MarketingReturnConfiguration MarketingReturn { get; set; }
        public ABTestingConfiguration ABTesting { get; set; }
        public KioskHealthConfiguration KioskHealth { get; set; }
        public PricingConfiguration Pricing { get; set; }
        public TestData TestData { get; set; }
        public MarketingWelcomeScreen MarketingWelcomeScreen { get; set; }
    }

    /// <summary>
    /// Adds nothing beyond BaseCategorySetting; the attribute's Name matches the
    /// KioskConfigurationSettings property that holds this category, as it does for Browse, CMS,
    /// MarketingGeneral, MarketingAd, MarketingReturn, ABTesting, KioskHealth and Pricing.
    /// </summary>
    [Category(Name = "DeviceService")]
    public class DeviceServiceConfiguration : BaseCategorySetting
    {
    }

    [Category(Name = "Browse")]
    public class BrowseConfiguration : BaseCategorySetting
    {
    }

    [Category(Name = "CMS")]
    public class CMSConfiguration : BaseCategorySetting
    {
    }

    [Category(Name = "MarketingGeneral")]
    public class MarketingGeneralConfiguration : BaseCategorySetting
    {
    }

    [Category(Name = "MarketingAd")]
    public class MarketingAdConfiguration : BaseCategorySetting
    {
        /// <summary>Whether the kiosk asks for ads (033's VistarAdService).</summary>
        public bool EnableVistarAds { get; set; }

        /// <summary>Milliseconds the start view keeps its ad before the screen saver's last image resets it.</summary>
        public int StartViewAdTimeout { get; set; } = 30000;

        /// <summary>Milliseconds the kiosk waits for an ad.</summary>
        public int VistarGetAdTimeout { get; set; } = 2000;
    }

    [Category(Name = "MarketingReturn")]
    public class MarketingReturnConfiguration : BaseCategorySetting
    {
    }

    [Category(Name = "ABTesting")]
    public class ABTestingConfiguration : BaseCategorySetting
    {
    }

    [Category(Name = "KioskHealth")]
    public class KioskHealthConfiguration : BaseCategorySetting
    {
        /// <summary>Milliseconds between the kiosk's pings (033's PingService timer).</summary>
        public int PingInterval { get; set; } = 60000;

        /// <summary>
        /// Stays false unless the bound section sets it, since it has no initializer.
        /// </summary>
        public bool PingServiceEnabled { get; set; }
    }

    [Category(Name = "Pricing")]
    public class PricingConfiguration : BaseCategorySetting
    {
        /// <summary>
        /// Defaults to 60 minutes, one hour, when the section gives no value.
        /// </summary>
        public int RefreshIntervalMinutes { get; set; } = 60;
    }

    /// <summary>
    /// Unlike the other category classes here, it carries no Category attribute.
    /// </summary>
    public class TestData : BaseCategorySetting
    {
        /// <summary>
        /// False unless the section sets it.
        /// </summary>
        public bool TestDataEnabled { get; set; }
    }

    /// <summary>
    /// Holds the configuration through the interface, so any IKioskConfiguration implementation can
    /// be returned, not only one concrete settings class.
    /// </summary>
    public class KioskConfigurationResponse : KioskClientService.API.App.ApiBaseResponse
    {
        public IKioskConfiguration KioskConfiguration { get; set; }
    }
}
