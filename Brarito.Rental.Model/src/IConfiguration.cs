/*
 * Declares the read-only settings the kiosk code consults. It gives two whole KioskConfiguration
 * objects, then flat feature switches, timeouts, limits, service URLs and keys, and document
 * names. It also holds switches that pick which remote service receives each kind of data. Every
 * member is a getter except SendReturnToKioskClientService, which callers may also set.
 * SessionReload and ResetCachedIsDefaultCulture are the only methods.
 */
using System;
using Brarito.Rental.Model.KioskClientService.Configuration;

namespace Brarito.Rental.Model
{
    public interface IConfiguration
    {
        /// <summary>
        /// Current and KioskSession have the type that IKioskClientServiceConfiguration returns
        /// from its two getters, each of which takes a client service base URL such as
        /// KioskClientServiceBaseUrl below.
        /// </summary>
        KioskConfiguration Current { get; }

        KioskConfiguration KioskSession { get; }

        bool GiftCardsEnabled { get; }
        bool AnimatedDiscReturnEnabled { get; }
        int BurnInTimeout { get; }
        int BurnInViewDuration { get; }
        bool EarlyIdEnabled { get; }
        bool ComingSoonOptInEnabled { get; }
        bool MarketingOptInEnabled { get; }
        bool RecommendationOnPickup { get; }
        bool LoyaltyEnabled { get; }
        int SignInTimeout { get; }
        int SignInADATimeout { get; }
        bool EnablePricingEngine { get; }
        bool UseLowestPriceSortOrder { get; }
        bool ServiceFeeEnabled { get; }
        bool BlurayUpsellEnabled { get; }
        /// <summary>
        /// The leading underscore is required because a C# identifier cannot begin with a digit.
        /// </summary>
        bool _4KUpsellEnabled { get; }
        int OfflineItemsLimit { get; }
        int OfflineGameRentalLimit { get; }
        int OfflineGamePurchaseLimit { get; }
        int KioskAnalyticsMessagePriority { get; }
        bool LoyaltySignUpAfterSwipeEnabled { get; }
        int KeepHalImagesForNumberOfDays { get; }
        bool PerksPassEnabled { get; }
        string PriceFiltersOnBrowseABTestVersion { get; }
        string OutOfStockTitleDetailsABTestVersion { get; }
        bool StartViewDarkModeEnabled { get; }
        /// <summary>
        /// The dark mode start and end times are plain strings; nothing here parses or checks their
        /// format.
        /// </summary>
        string StartViewDarkModeStartTime { get; }
        string StartViewDarkModeEndTime { get; }
        string KioskClientServiceBaseUrl { get; }
        string UpdateClientServiceBaseUrl { get; }
        string KioskEngineApiServiceBaseUrl { get; }
        bool UseAWSBrokerService { get; }
        bool AuthorizeAtPickup { get; }
        string KioskDataServicesUrl { get; }
        string KioskDataServicesKey { get; }
        bool SendJsonKioskAnalyticsToKioskDataService { get; }
        bool ForcedAirExchangerConfigured { get; }
        string FAQDocument { get; }
        string TermsDocument { get; }
        string BraritoCardDocument { get; }
        string PrivacyDocument { get; }
        string PerksDocument { get; }
        string MobileFaqDocument { get; }
        string CAPrivacyNoticeDocument { get; }
        string DoNotSellDocument { get; }
        string SubscriptionsDocument { get; }
        string BraritoPlusDocument { get; }
        bool ZeroTouchEnabled { get; }
        bool ZeroTouchPickupEnabled { get; }
        bool ZeroTouchContactlessEnabled { get; }
        int ZeroTouchReadTimeout { get; }
        bool ZeroTouchVasEnabled { get; }
        bool ZeroTouchGoogleTwoTap { get; }
        bool UseMerchOrdersForThinning { get; }
        int KioskClientServiceGetMerchandizingOrdersTimeout { get; }
        /// <summary>
        /// The thin job range is a pair of TimeSpan values, and nothing in this interface requires
        /// the start to come before the end.
        /// </summary>
        TimeSpan ThinJobRangeStart { get; }
        TimeSpan ThinJobRangeEnd { get; }
        int MerchOrderExpirationDays { get; }
        int AuthorizeTimeout { get; }
        int KioskClientServiceInventorySnapshotTimeout { get; }
        int KioskClientServiceDiscActionTimeout { get; }
        int KioskClientServiceDiscFraudTimeout { get; }
        int KioskClientServiceEstimateAccrualTimeout { get; }
        int KioskClientServiceEstimateRedemptionTimeout { get; }
        int KioskClientServicePromoCodeValidationTimeout { get; }
        int KioskClientServiceUpdateAccountTimeout { get; }
        bool ButtonAnimationEnabled { get; }
        int LoginLockoutMinutes { get; }
        bool UseKCSPricing { get; }

        string FraudServicesUrl { get; }
        string FraudServicesKey { get; }
        string AwsFraudServicesUrl { get; }
        string AwsFraudServicesKey { get; }
        bool AwsUploadDiscImageEnabled { get; }
        int UploadDiscImageMessagePriority { get; }

        /// <summary>
        /// Audit events, alerts, events and function checks each have a data service flag and a
        /// services flag that are independent, so such data can go to both, one or neither.
        /// Properties, statistics and versions have only the data service flag.
        /// </summary>
        bool SendAuditEventsToKioskDataService { get; }
        bool SendAuditEventsToKioskServices { get; }
        bool SendKioskAlertsToKioskDataService { get; }
        bool SendKioskAlertsToKioskServices { get; }
        bool SendKioskEventsToKioskDataService { get; }
        bool SendKioskEventsToKioskServices { get; }
        bool SendKioskFunctionChecksToKioskDataService { get; }
        bool SendKioskFunctionChecksToKioskServices { get; }
        bool SendKioskPropertiesToKioskDataService { get; }
        bool SendKioskStatisticsToKioskDataService { get; }
        bool SendKioskVersionsToKioskDataService { get; }
        bool SendAuthenticationApisToKioskClientService { get; }
        bool SendDiscActionToKioskClientService { get; }
        bool SendDiscFraudToKioskClientService { get; }
        bool SendInstallerApisToKioskClientService { get; }
        bool SendInventorySnapshotToKioskClientService { get; }
        bool SendMarketingApisToKioskClientService { get; }
        bool SendPromoCodeValidationToKioskClientService { get; }
        /// <summary>
        /// This is the only settable member, so its value can change at run time and readers should
        /// not hold on to an earlier read.
        /// </summary>
        bool SendReturnToKioskClientService { get; set; }
        bool SendUpdateAccountToKioskClientService { get; }

        void SessionReload();

        void ResetCachedIsDefaultCulture();
    }
}
