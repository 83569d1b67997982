/*
 * Exposes kiosk settings as one settable property per category and implements IKioskConfiguration.
 * Both constructors only forward the logger, a KioskConfigurationSettings options source and the
 * encryption service to BaseConfiguration, and do no work of their own. Nothing in this class
 * assigns the category properties, so their values depend on code outside it.
 */
using KioskClientService.API.Services.Configuration;
using KioskClientService.API.Services.Encryption;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace KioskClientService.API.Services.Configuration
{
    /// <summary>
    /// Holds one property per settings category. The derived classes differ only in which options
    /// source they pass in.
    /// </summary>
    public class BaseKioskConfiguration : BaseConfiguration, IKioskConfiguration
    {

        /// <summary>
        /// Overload for IOptionsMonitor. The IOptions overload also serves IOptionsSnapshot, which
        /// derives from IOptions.
        /// </summary>
        public BaseKioskConfiguration(ILogger<BaseKioskConfiguration> logger, 
                                        IOptionsMonitor<KioskConfigurationSettings> optionsMonitorKioskConfigurationSettings,
                                        IEncryptionService encryptionService) 
                                        : base(logger, optionsMonitorKioskConfigurationSettings, encryptionService) { }


        /// <summary>
        /// Differs from the monitor overload only in the type of the options parameter. Both pass
        /// their arguments straight to the base constructor unchanged.
        /// </summary>
        public BaseKioskConfiguration(ILogger<BaseKioskConfiguration> logger,
                                        IOptions<KioskConfigurationSettings> optionsKioskConfigurationSettings,
                                        IEncryptionService encryptionService) : base(logger, optionsKioskConfigurationSettings, encryptionService) { }

        /// <summary>
        /// Each category type carries its own defaults in its property initializers.
        /// </summary>
        public CampaignConfiguration Campaigns { get; set; }
        /// <summary>
        /// Like every property below, this is an auto-property with no initializer here, so it
        /// reads as null until something assigns it.
        /// </summary>
        public AssetsConfiguration Assets { get; set; }
        public KioskClientAds KioskClientAds { get; set; }
        public KioskClientDefault KioskClientDefault { get; set; }        
        public KioskClientProxyApi KioskClientProxyApi { get; set; }
        /// <summary>
        /// The property name is plural while its type is singular, so code that uses it must write
        /// KioskClientSubscriptions.
        /// </summary>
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
        /// <summary>
        /// The property and its type share the name TestData, which C# allows. Inside this class
        /// the name resolves to either one by context.
        /// </summary>
        public TestData TestData { get; set; }
        public MarketingWelcomeScreen MarketingWelcomeScreen { get; set; }

    }
}
