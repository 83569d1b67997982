/*
 * Models the configuration tree from the kiosk client service as plain settable classes with no
 * logic of their own. The root's Log method writes the whole tree as JSON through
 * LogHelper.Instance. The category defaults hold only while a category is never assigned: setting
 * one to null replaces the empty object, and reading through it then throws. Within a category,
 * unset values are the type defaults, so every bool starts false, every int 0 and every string
 * null.
 */
using Brarito.Core;

namespace Brarito.Rental.Model.KioskClientService.Configuration
{
    /// <summary>
    /// Kiosk settings as served by the kiosk client service, one object per category. A new
    /// instance holds every category with its defaults, so it can stand in when the service does
    /// not answer.
    /// </summary>
    public class KioskConfiguration
    {
        /// <summary>
        /// For example, a new KioskConfiguration reads ABTesting.ScreenSaverTimeout as 0 and
        /// ABTesting.OutOfStockTitleDetails as null rather than failing.
        /// </summary>
        public ABTestingConfiguration ABTesting { get; set; } = new ABTestingConfiguration();

        public BrowseConfiguration Browse { get; set; } = new BrowseConfiguration();

        public CMSConfiguration CMS { get; set; } = new CMSConfiguration();

        public DeviceServiceConfiguration DeviceService { get; set; } = new DeviceServiceConfiguration();

        public DualConfiguration Dual { get; set; } = new DualConfiguration();

        public InventoryConfiguration Inventory { get; set; } = new InventoryConfiguration();

        public KioskConfigurationKiosk Kiosk { get; set; } = new KioskConfigurationKiosk();

        public KioskHealthConfiguration KioskHealth { get; set; } = new KioskHealthConfiguration();

        public MarketingAdConfiguration MarketingAd { get; set; } = new MarketingAdConfiguration();

        public MarketingGeneralConfiguration MarketingGeneral { get; set; } = new MarketingGeneralConfiguration();

        public MarketingReturnConfiguration MarketingReturn { get; set; } = new MarketingReturnConfiguration();

        /// <summary>
        /// Log dumps every setting, strings included, as a single message, so the output grows with
        /// each property added.
        /// </summary>
        public void Log()
        {
            LogHelper.Instance.Log($"KioskConfiguration: {this.ToJson()}");
        }
    }

    public class ABTestingConfiguration
    {
        public int ScreenSaverTimeout { get; set; }

        public string OutOfStockTitleDetails { get; set; }
    }

    public class BrowseConfiguration
    {
        public bool LoadSortOrderProductGroups { get; set; }

        public int NumberOfSortOrderProductGroupsToLoad { get; set; }

        public bool EnableSonySweepstakes { get; set; }

        public bool Show10Titles { get; set; }

        public bool Show99CentsBrowseFilterButton { get; set; }

        public bool ShowDealsBrowseFilterButton { get; set; }

        public bool ShowDualInStock { get; set; }

        public bool ShowTitleText { get; set; }

        public bool ShowTopFilterButtons { get; set; }

        public bool ShowWatchOptions { get; set; }
    }

    /// <summary>
    /// These three members have the same names and types as the EnableInCart,
    /// LoadCampaignTimerDuration and ShowStartScreen properties of IKioskClientServiceCampaign.
    /// </summary>
    public class CMSConfiguration
    {
        public bool EnableInCart { get; set; }

        public int LoadCampaignTimerDuration { get; set; }

        public bool ShowStartScreen { get; set; }
    }

    public class DeviceServiceConfiguration
    {
        public bool ContactlessEnabled { get; set; }

        public int DeviceServicePleaseWaitDuration { get; set; }
    }

    public class DualConfiguration
    {
        public int InStockInOtherTimeout { get; set; }

        public int RefreshTimeout { get; set; }

        public int UpdateTitlesTimeout { get; set; }
    }

    public class InventoryConfiguration
    {
        public int KioskTitlesCountTimeout { get; set; }
    }

    public class KioskConfigurationKiosk
    {
        public int NearbyKiosksTimeout { get; set; }
    }

    /// <summary>
    /// This is the largest category, grouped by name prefix: Router, TouchScreen, Arcus, CCReader,
    /// EMVReader, HardwareCorrectionStats, View and Ping. Most entries are Active, Reporting and
    /// Healing switches, with counts and thresholds.
    /// </summary>
    public class KioskHealthConfiguration
    {
        public bool KioskHealthActive { get; set; }

        public bool RouterActive { get; set; }

        public bool RouterReporting { get; set; }

        public bool RouterHealing { get; set; }

        public int RouterResetRetryMinutes { get; set; }

        public int RouterResetAfterXMessageFailures { get; set; }

        public int RouterResetMaxAttempts { get; set; }

        public bool TouchScreenActive { get; set; }

        public bool TouchScreenReporting { get; set; }

        public bool TouchScreenHealing { get; set; }

        /// <summary>
        /// The start and end checks are strings whose format nothing here parses or validates.
        /// </summary>
        public string TouchScreenStartCheck { get; set; }

        public string TouchScreenEndCheck { get; set; }

        /// <summary>
        /// TouchScreenInActivity is an int with no unit stated in this class, like the other
        /// timeouts and intervals here.
        /// </summary>
        public int TouchScreenInActivity { get; set; }

        public int TouchScreenResetsToAlert { get; set; }

        public int KioskEventsUnloadInterval { get; set; }

        public bool ArcusActive { get; set; }

        public bool ArcusReporting { get; set; }

        public bool CCReaderActive { get; set; }

        public bool CCReaderSendNoDataEvents { get; set; }

        public int CCReaderNoDataAttemptsToAlert { get; set; }

        public bool CCReaderSendBadDataEvents { get; set; }

        public int CCReaderBadDataAttemptsToAlert { get; set; }

        public bool EMVReaderActive { get; set; }

        public bool EMVReaderTrackMultipleFallbacks { get; set; }

        public int EMVReaderMultipleFallbacksThreshold { get; set; }

        public bool EMVReaderDisconnectAlertActive { get; set; }

        public int EMVReaderDisconnectAlertVelocity { get; set; }

        public int EMVReaderDisconnectSampleSizeHours { get; set; }

        public bool HardwareCorrectionStatsActive { get; set; }

        public bool HardwareCorrectionStatsReporting { get; set; }

        public bool ViewActive { get; set; }

        public bool ViewReporting { get; set; }

        /// <summary>
        /// ViewHealingType is a bare int, and no enum here names its values.
        /// </summary>
        public int ViewHealingType { get; set; }

        public int ViewInActivity { get; set; }

        public int ViewInActivityABEMode { get; set; }

        public int PingInterval { get; set; }

        public bool PingServiceEnabled { get; set; }
    }

    /// <summary>
    /// With all defaults, the ad timeouts are 0 and EnableVistarAds is false.
    /// </summary>
    public class MarketingAdConfiguration
    {
        public bool EnableVistarAds { get; set; }

        public int StartViewAdTimeout { get; set; }

        public int VistarGetAdTimeout { get; set; }
    }

    public class MarketingGeneralConfiguration
    {
        public int BrowseMessagePopupDuration { get; set; }

        public bool DisplayUpdatedPerksPoints { get; set; }

        public bool EnableAvodLeadGenerationOfferWithBoxArt { get; set; }

        public bool EnableAvodLeadGenerationOfferWithoutBoxArt { get; set; }

        public bool EnableBraritoPlusLeadGenerationOffer { get; set; }

        public bool EnableBraritoPlusOffer { get; set; }

        public bool EnableBraritoPlusRedemption { get; set; }

        public bool EnableBraritoSweepstakes { get; set; }

        public bool EnableBrowseMessagePopup { get; set; }

        public bool ShowKioskClosingTALRONOR { get; set; }

        public bool UseDiscountsForPmnpOffers { get; set; }

        /// <summary>
        /// PriceFiltersOnBrowse is a string, so its values are whatever the service sends.
        /// </summary>
        public string PriceFiltersOnBrowse { get; set; }
    }

    public class MarketingReturnConfiguration
    {
        /// <summary>
        /// ReturnVisitPromoCheckTimeout defaults to 0 like every other int in this tree, so a
        /// missing category gives a timeout of 0.
        /// </summary>
        public int ReturnVisitPromoCheckTimeout { get; set; }

        public bool ReturnVisitPromoOfferEnabled { get; set; }
    }
}
