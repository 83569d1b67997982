/*
 * Holds the kiosk's settings as one shared instance. Construction runs Initialize, which reads the
 * base URLs and a few timeouts, captures a lifetime KioskConfiguration from the client service
 * configuration, and then calls SessionReload. SessionReload can run again later to refresh the
 * per-session KioskConfiguration and most flags, timeouts and document names, each falling back to
 * a hard-coded default when the service or key is missing. Current asks the client service on
 * every read, while the game dictionaries are built once on first read. A/B strings and the
 * sign-up window are evaluated against culture and clock when read.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskClientService;
using Brarito.Rental.Model.KioskClientService.Configuration;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Services.KioskClientService.Configuration;
using Brarito.Rental.Services.Session;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Brarito.Rental.Services.Configuration
{
    public class Configuration : IConfiguration
    {
        /// <summary>
        /// Both game dictionaries stay null until their property is first read; the built
        /// dictionary is then returned on later reads, and neither Initialize nor SessionReload
        /// rebuilds it.
        /// </summary>
        private Dictionary<TitleType, bool> _enabledGameTypes = null;
        private Dictionary<TitleType, bool> _gameHasContentTypes = null;
        private bool _loyaltySignupAfterSwipeEnabled = false;
        /// <summary>
        /// TimeSpan.MinValue marks a window that was not configured or failed to parse;
        /// IsCurrentTimeInRange treats such a pair as covering the whole day.
        /// </summary>
        private TimeSpan _loyaltySignupAfterSwipeStartTime = TimeSpan.MinValue;
        private TimeSpan _loyaltySignupAfterSwipeEndTime = TimeSpan.MinValue;
        /// <summary>
        /// Raw A/B values, already normalized by GetABTestValue in SessionReload; the public
        /// properties pass them through GetCultureBasedValue before returning them.
        /// </summary>
        private string _priceFiltersOnBrowseABTestVersion = null;
        private string _oosTitleDetailsABTestVersion = null;
        /// <summary>
        /// Null means the culture comparison has not been made since the last reset; otherwise it
        /// caches whether the current culture equals the default culture.
        /// </summary>
        private bool? _cachedIsDefaultCulture = null;
        /// <summary>
        /// Thin job window parsed from ThinJobTimeRange and exposed unchanged through
        /// ThinJobRangeStart and ThinJobRangeEnd.
        /// </summary>
        private TimeSpan _thinJobStartTime = TimeSpan.MinValue;
        private TimeSpan _thinJobEndTime = TimeSpan.MinValue;

        /// <summary>
        /// singleton class: return the single instance of class Configuration
        /// </summary>
        public static IConfiguration Instance => Singleton<Rental.Services.Configuration.Configuration>.Instance;

        /// <summary>
        /// Returns the KioskConfiguration for the specific kiosk
        /// </summary>
        public KioskConfiguration Current
        {
            get
            {
                KioskConfiguration configuration = null;
                // The client service is resolved on every read, so Current reflects what the
                // service returns now rather than a cached copy.
                Rental.Model.KioskClientService.IKioskClientService kioskClientService = ServiceLocator.Instance.GetService<Rental.Model.KioskClientService.IKioskClientService>();
                if (kioskClientService != null)
                {
                    // A null Configuration on the service makes this null through the ?. operator,
                    // and the fallbacks below then apply.
                    configuration = kioskClientService.Configuration?.GetCurrentKioskConfiguration(KioskClientServiceBaseUrl);
                    if (configuration == null)
                        LogHelper.Instance.Log("Unable to get current KioskConfiguration from KioskClientService");
                }
                else
                {
                    // Without a registered client service, a new KioskClientServiceConfiguration
                    // is queried directly with the same base URL.
                    configuration = new KioskClientServiceConfiguration()?.GetCurrentKioskConfiguration(KioskClientServiceBaseUrl);
                }

                // Fallback order is live value, then the copy captured in Initialize, then a fresh
                // default object, so Current never returns null.
                if (configuration == null)
                {
                    // Try to get configuration loaded at app start
                    if (_lifetimeKioskConfiguration != null)
                    {
                        LogHelper.Instance.Log("Unable to get current KioskConfiguration.  Returning Lifetime values from app startup.");
                        configuration = _lifetimeKioskConfiguration;
                    }
                    else
                    {
                        LogHelper.Instance.Log("Unable to get current KioskConfiguration. Returning default values");
                        configuration = new KioskConfiguration();
                    }
                }

                return configuration;
            }
        }
        /// <summary>
        /// Captured once in Initialize; SessionReload uses it when no session configuration is
        /// available, and Current uses it when the live lookup fails.
        /// </summary>
        private KioskConfiguration _lifetimeKioskConfiguration;

        /// <summary>
        /// Returns the KioskConfiguration for the active transaction
        /// </summary>
        public KioskConfiguration KioskSession
        {
            get
            {
                // With no session configuration, a new default object is returned on each read, so
                // changes made to that object are not kept between reads.
                if (_sessionKioskConfiguration == null)
                    return new KioskConfiguration();
                else
                    return _sessionKioskConfiguration;
            }
        }
        /// <summary>
        /// Set by SessionReload to the client service's session configuration or, failing that, to
        /// the lifetime copy; it stays null only when both are null.
        /// </summary>
        private KioskConfiguration _sessionKioskConfiguration = null;

        /// <summary>
        /// Returns the KioskConfiguration with values captured at app start.  Captured values can be outdated, use with caution.
        /// </summary>
        public KioskConfiguration Lifetime
        {
            get
            {
                // Same pattern as KioskSession: a null lifetime copy yields a fresh default object
                // on every read.
                if (_lifetimeKioskConfiguration == null)
                    return new KioskConfiguration();
                else
                    return _lifetimeKioskConfiguration;
            }
        }

        public Dictionary<TitleType, bool> EnabledGameTypes
        {
            get
            {
                // Built on first read from the Games category of the system file; a missing
                // service or key maps that type to false, and later configuration changes are not
                // seen because the dictionary stays cached.
                if (_enabledGameTypes == null)
                {
                    IConfigurationService configService = ServiceLocator.Instance.GetService<IConfigurationService>();
                    _enabledGameTypes = new Dictionary<TitleType, bool>
                    {
                        { TitleType.Game360, GetGameConfig(configService, "GameEnableXbox360") },
                        { TitleType.GameXboxOne, GetGameConfig(configService, "GameEnableXboxOne") },
                        { TitleType.PS3, GetGameConfig(configService, "GameEnablePS3") },
                        { TitleType.Game, GetGameConfig(configService, "GameEnablePS4") },
                        { TitleType.Wii, GetGameConfig(configService, "GameEnableWii") },
                        { TitleType.WiiU, GetGameConfig(configService, "GameEnableWiiU") },
                        { TitleType.NintendoSwitch, GetGameConfig(configService, "GameEnableNintendoSwitch") },
                    };
                }

                return _enabledGameTypes;
            }
        }

        public Dictionary<TitleType, bool> GameHasContentTypes
        {
            get
            {
                if (_gameHasContentTypes == null)
                {
                    // Read from the machine settings store rather than the configuration service;
                    // missing values and values that do not parse as bool become false.
                    IMachineSettingsStore machineSettingsStore = ServiceLocator.Instance.GetService<IMachineSettingsStore>();
                    _gameHasContentTypes = new Dictionary<TitleType, bool>
                    {
                        { TitleType.Game360, GetMachineSetting(machineSettingsStore, "GameHasContentXbox360") },
                        { TitleType.GameXboxOne, GetMachineSetting(machineSettingsStore, "GameHasContentXboxOne") },
                        { TitleType.PS3, GetMachineSetting(machineSettingsStore, "GameHasContentPS3") },
                        { TitleType.Game, GetMachineSetting(machineSettingsStore, "GameHasContentPS4") },
                        { TitleType.Wii, GetMachineSetting(machineSettingsStore, "GameHasContentWii") },
                        { TitleType.WiiU, GetMachineSetting(machineSettingsStore, "GameHasContentWiiU") },
                        { TitleType.NintendoSwitch, GetMachineSetting(machineSettingsStore, "GameHasContentNintendoSwitch") },
                    };
                }

                return _gameHasContentTypes;
            }
        }

        /// <summary>
        /// Settings assigned in Initialize are read once at construction, those assigned in
        /// SessionReload are refreshed on every reload, and the private setters keep other classes
        /// from writing them.
        /// </summary>
        public bool UseTimerToInvokeCallbackEntries { get; private set; }
        public bool GiftCardsEnabled { get; private set; }
        public bool AnimatedDiscReturnEnabled { get; private set; }
        public int BurnInTimeout { get; private set; }
        public int BurnInViewDuration { get; private set; }
        public bool EarlyIdEnabled { get; private set; }
        public bool ComingSoonOptInEnabled { get; private set; }
        public int TextToSpeechVolume { get; private set; }
        public bool MarketingOptInEnabled { get; private set; }
        public bool RecommendationOnPickup { get; private set; }
        public bool ShowOptinForNormalCheckout { get; private set; }
        public bool LoyaltyEnabled { get; private set; }
        public int SignInTimeout { get; private set; }
        public int SignInADATimeout { get; private set; }
        public bool EnablePricingEngine { get; private set; }
        public bool UseLowestPriceSortOrder { get; private set; }
        public bool ServiceFeeEnabled { get; private set; }
        public bool BlurayUpsellEnabled { get; private set; }
        public bool _4KUpsellEnabled { get; private set; }
        public int OfflineItemsLimit { get; private set; }
        public int OfflineGameRentalLimit { get; private set; }
        public int OfflineGamePurchaseLimit { get; private set; }
        public int KioskAnalyticsMessagePriority { get; private set; }

        public bool LoyaltySignUpAfterSwipeEnabled
        {
            // Evaluated on every read: the flag must be on and the local time of day must fall
            // inside the configured window, so the result can change during the day without a
            // reload.
            get => _loyaltySignupAfterSwipeEnabled && IsCurrentTimeInRange(_loyaltySignupAfterSwipeStartTime, _loyaltySignupAfterSwipeEndTime);
        }

        public int KeepHalImagesForNumberOfDays { get; private set; }
        public bool PerksPassEnabled { get; private set; }
        /// <summary>
        /// A non-default culture always gets "A" whatever is configured; the default culture gets
        /// the stored value, which SessionReload has already turned into "A" when the setting was
        /// empty or OFF.
        /// </summary>
        public string PriceFiltersOnBrowseABTestVersion { get => GetCultureBasedValue(_priceFiltersOnBrowseABTestVersion, "A"); }
        public string OutOfStockTitleDetailsABTestVersion { get => GetCultureBasedValue(_oosTitleDetailsABTestVersion, "A"); }
        public bool StartViewDarkModeEnabled { get; private set; }
        /// <summary>
        /// Kept as raw strings; this class does not parse them into times, unlike the sign-up and
        /// thin job windows.
        /// </summary>
        public string StartViewDarkModeStartTime { get; private set; }
        public string StartViewDarkModeEndTime { get; private set; }
        /// <summary>
        /// Assigned in Initialize before the lifetime fetch, because every KioskConfiguration
        /// lookup in this class passes this URL.
        /// </summary>
        public string KioskClientServiceBaseUrl { get; private set; }
        public string UpdateClientServiceBaseUrl { get; private set; }
        public string KioskEngineApiServiceBaseUrl { get; private set; }
        public bool UseLegacyBrokerService { get; private set; }
        public bool UseAWSBrokerService { get; private set; }

        /// <summary>
        /// Computes the culture comparison once and reuses it until ResetCachedIsDefaultCulture
        /// clears it. Example: with current culture equal to default, ("B", "A") returns "B"; with
        /// any other culture it returns "A".
        /// </summary>
        private string GetCultureBasedValue(string defaultCultureValue, string alternateCultureValue)
        {
            if (_cachedIsDefaultCulture == null)
                _cachedIsDefaultCulture = OrchestrationService.GetCulture() == OrchestrationService.GetDefaultCulture();

            if (_cachedIsDefaultCulture.HasValue && !_cachedIsDefaultCulture.Value)
                return alternateCultureValue;

            return defaultCultureValue;
        }

        /// <summary>
        /// Initialize and SessionReload both call this so that the next culture-based read compares
        /// cultures again.
        /// </summary>
        public void ResetCachedIsDefaultCulture() => _cachedIsDefaultCulture = null;
        public bool AuthorizeAtPickup { get; private set; }
        public string KioskDataServicesUrl { get; private set; }
        public string KioskDataServicesKey { get; private set; }
        public bool SendJsonKioskAnalyticsToKioskDataService { get; private set; }
        public bool ForcedAirExchangerConfigured { get; private set; }
        public string FAQDocument { get; private set; }
        public string TermsDocument { get; private set; }
        public string BraritoCardDocument { get; private set; }
        public string PrivacyDocument { get; private set; }
        public string PerksDocument { get; private set; }
        public string MobileFaqDocument { get; private set; }
        public string CAPrivacyNoticeDocument { get; private set; }
        public string DoNotSellDocument { get; private set; }
        public string SubscriptionsDocument { get; private set; }
        public string BraritoPlusDocument { get; private set; }
        public bool ZeroTouchEnabled { get; private set; }
        public bool ZeroTouchPickupEnabled { get; private set; }
        public bool ZeroTouchContactlessEnabled { get; private set; }
        public int ZeroTouchReadTimeout { get; private set; }
        public bool ZeroTouchVasEnabled { get; private set; }
        public bool ZeroTouchGoogleTwoTap { get; private set; }
        public bool UseMerchOrdersForThinning { get; private set; }
        public int KioskClientServiceGetMerchandizingOrdersTimeout { get; private set; }
        public TimeSpan ThinJobRangeStart { get => _thinJobStartTime; }
        public TimeSpan ThinJobRangeEnd { get => _thinJobEndTime; }
        public int MerchOrderExpirationDays { get; private set; }
        public int AuthorizeTimeout { get; private set; }
        public int KioskClientServiceInventorySnapshotTimeout { get; private set; }
        public int KioskClientServiceDiscActionTimeout { get; private set; }
        public int KioskClientServiceDiscFraudTimeout { get; private set; }
        public int KioskClientServiceEstimateAccrualTimeout { get; private set; }
        public int KioskClientServiceEstimateRedemptionTimeout { get; private set; }
        public int KioskClientServicePromoCodeValidationTimeout { get; private set; }
        public int KioskClientServiceUpdateAccountTimeout { get; private set; }
        public bool ButtonAnimationEnabled { get; private set; }
        public int LoginLockoutMinutes { get; private set; }
        public bool UseKCSPricing { get; private set; }

        /// <summary>
        /// Declared without an access modifier, so it is private and instances come through
        /// Instance; construction performs the full Initialize load.
        /// </summary>
        Configuration()
        {
            Initialize();
        }

        /// <summary>
        /// Loads the values read once per process, then hands the rest to SessionReload, so
        /// construction and later reloads share the same code path.
        /// </summary>
        private void Initialize()
        {
            ResetCachedIsDefaultCulture();

            // When no configuration service is registered this is null, and ConfigGetValue then
            // returns every default.
            IConfigurationService configService = ServiceLocator.Instance.GetService<IConfigurationService>();

            BurnInTimeout = ConfigGetValue<int>(configService, "system", "General", "BurnInTimeout", 1800000);
            BurnInViewDuration = ConfigGetValue<int>(configService, "system", "General", "BurnInViewDuration", 30000);
            SignInTimeout = ConfigGetValue<int>(configService, "system", "Personalization", "SignInTimeout", 20000);
            SignInADATimeout = ConfigGetValue<int>(configService, "system", "Personalization", "SignInADATimeout", 90000);
            EnablePricingEngine = ConfigGetValue<bool>(configService, "system", "General", "EnablePricingEngine", true);
            // Must be assigned before the lifetime fetch below, which passes it as the base URL.
            KioskClientServiceBaseUrl = ConfigGetValue<string>(configService, "system", "KioskClientService", "KioskClientServiceBaseUrl", "http://localhost:9001");
            UpdateClientServiceBaseUrl = ConfigGetValue<string>(configService, "system", "UpdateClientService", "UpdateClientServiceBaseUrl", "http://localhost:6001");
            KioskEngineApiServiceBaseUrl = ConfigGetValue<string>(configService, "system", "KioskEngineApiService", "KioskEngineApiServiceBaseUrl", "http://localhost:9002");

            KioskClientServiceConfiguration kioskClientServiceConfiguration = new KioskClientServiceConfiguration();
            // A null result here leaves Lifetime and KioskSession returning fresh default objects,
            // and Current returning one after a failed live lookup.
            _lifetimeKioskConfiguration = kioskClientServiceConfiguration?.GetCurrentKioskConfiguration(KioskClientServiceBaseUrl);

            LogHelper.Instance.Log("Loaded static KioskConfiguration");
            _lifetimeKioskConfiguration?.Log();

            // Runs after the lifetime copy exists, because SessionReload falls back to that copy
            // when no session configuration is available.
            SessionReload();
        }

        /// <summary>
        /// Refreshes the session configuration and the settings that may change between sessions;
        /// values set only in Initialize, the game dictionaries and the lifetime copy stay as they
        /// are.
        /// </summary>
        public void SessionReload()
        {
            // Any missing link, whether no client service, no Configuration, or a null result,
            // gives null here.
            _sessionKioskConfiguration = ServiceLocator.Instance.GetService<Rental.Model.KioskClientService.IKioskClientService>()?.Configuration?.GetKioskSessionKioskConfiguration(KioskClientServiceBaseUrl);
            if (_sessionKioskConfiguration == null)
            {
                // The lifetime copy stands in for the session configuration, and this branch
                // writes no log entry.
                _sessionKioskConfiguration = _lifetimeKioskConfiguration;
            }
            else
            {
                LogHelper.Instance.Log($"Loaded KioskConfiguration for KioskSession id {Rental.Services.Session.Session.Instance?.KioskSessionId}");
                _sessionKioskConfiguration?.Log();
            }

            // Cleared here so culture-based A/B values are worked out again after the reload.
            ResetCachedIsDefaultCulture();

            IConfigurationService configService = ServiceLocator.Instance.GetService<IConfigurationService>();

            AnimatedDiscReturnEnabled = ConfigGetValue<bool>(configService, "system", "General", "AnimatedDiscReturnEnabled", false);
            ComingSoonOptInEnabled = ConfigGetValue<bool>(configService, "system", "General", "ComingSoonOptIn", true);
            MarketingOptInEnabled = ConfigGetValue<bool>(configService, "system", "General", "MarketingOptInEnabled", true);
            RecommendationOnPickup = ConfigGetValue<bool>(configService, "system", "General", "RecommendationOnPickup", true);
            ServiceFeeEnabled = ConfigGetValue<bool>(configService, "system", "General", "ServiceFeeEnabled", false);
            BlurayUpsellEnabled = ConfigGetValue<bool>(configService, "system", "General", "BluRayUpsellEnabled", false);
            _4KUpsellEnabled = ConfigGetValue<bool>(configService, "system", "General", "4KUpsellEnabled", false);
            OfflineItemsLimit = ConfigGetValue<int>(configService, "system", "General", "OfflineItemsLimit", 3);
            OfflineGameRentalLimit = ConfigGetValue<int>(configService, "system", "General", "OfflineGameRentalLimit", 1);
            OfflineGamePurchaseLimit = ConfigGetValue<int>(configService, "system", "General", "OfflineGamePurchaseLimit", 2);
            KioskAnalyticsMessagePriority = ConfigGetValue<int>(configService, "system", "QueueService", "KioskAnalyticsMessagePriority", 0);
            UseTimerToInvokeCallbackEntries = ConfigGetValue<bool>(configService, "system", "General", "UseTimerToInvokeCallbackEntries", true);
            GiftCardsEnabled = ConfigGetValue<bool>(configService, "system", "General", "GiftCardsEnabled", true);
            TextToSpeechVolume = ConfigGetValue<int>(configService, "system", "General", "TextToSpeechVolume", 100);
            ButtonAnimationEnabled = ConfigGetValue<bool>(configService, "system", "General", "ButtonAnimationEnabled", true);
            // The setting is looked up under the key UserLowestPriceSortOrder, so a non-default
            // value needs that exact key in the configuration.
            UseLowestPriceSortOrder = ConfigGetValue<bool>(configService, "system", "General", "UserLowestPriceSortOrder", false);
            EarlyIdEnabled = ConfigGetValue<bool>(configService, "system", "Personalization", "EarlyIDEnabled", false);
            LoyaltyEnabled = ConfigGetValue<bool>(configService, "system", "Personalization", "LoyaltyEnabled", false);
            PerksPassEnabled = ConfigGetValue<bool>(configService, "system", "Personalization", "PerksPassEnabled", false);
            // The flag alone does not turn the feature on; LoyaltySignUpAfterSwipeEnabled also
            // checks the time window parsed next.
            _loyaltySignupAfterSwipeEnabled = ConfigGetValue<bool>(configService, "system", "Personalization", "LoyaltySignUpAfterSwipeEnabled", false);

            // The default is null, so with no setting ParseTimeRange leaves both times at
            // MinValue, and IsCurrentTimeInRange then reports every time of day as in range.
            var timeRange = ConfigGetValue<string>(configService, "system", "Personalization", "SignUpAfterSwipeStartEndTime", null);
            ParseTimeRange(timeRange, out _loyaltySignupAfterSwipeStartTime, out _loyaltySignupAfterSwipeEndTime, "SignUpAfterSwipeStartEndTime");

            KeepHalImagesForNumberOfDays = ConfigGetValue<int>(configService, "system", "Fraud", "KeepHalImagesForNumberOfDays", 30);
            FraudServicesUrl = ConfigGetValue<string>(configService, "system", "Fraud", "FraudServicesUrl", null);
            FraudServicesKey = ConfigGetValue<string>(configService, "system", "Fraud", "FraudServicesKey", null);
            AwsFraudServicesUrl = ConfigGetValue<string>(configService, "system", "Fraud", "AwsFraudServicesUrl", null);
            AwsFraudServicesKey = ConfigGetValue<string>(configService, "system", "Fraud", "AwsFraudServicesKey", null);
            AwsUploadDiscImageEnabled = ConfigGetValue<bool>(configService, "system", "Fraud", "AwsUploadDiscImageEnabled", false);
            // These read KioskSession, so they depend on _sessionKioskConfiguration having been
            // assigned at the top of this method; with no session or lifetime configuration they
            // read a default KioskConfiguration.
            _priceFiltersOnBrowseABTestVersion = GetABTestValue(KioskSession.MarketingGeneral.PriceFiltersOnBrowse);
            _oosTitleDetailsABTestVersion = GetABTestValue(KioskSession.ABTesting.OutOfStockTitleDetails);
            AuthorizeAtPickup = ConfigGetValue<bool>(configService, "system", "General", "AuthorizeAtPickup", false);
            StartViewDarkModeEnabled = ConfigGetValue<bool>(configService, "system", "General", "StartViewDarkModeEnabled", false);
            StartViewDarkModeStartTime = ConfigGetValue<string>(configService, "system", "General", "StartViewDarkModeStartTime", "19:0:0");
            StartViewDarkModeEndTime = ConfigGetValue<string>(configService, "system", "General", "StartViewDarkModeEndTime", "7:0:0");
            KioskDataServicesUrl = ConfigGetValue<string>(configService, "system", "General", "KioskDataServicesUrl", null);
            KioskDataServicesKey = ConfigGetValue<string>(configService, "system", "General", "KioskDataServicesKey", null);
            SendJsonKioskAnalyticsToKioskDataService = ConfigGetValue<bool>(configService, "system", "General", "SendJsonKioskAnalyticsToKioskDataService", true);
            ForcedAirExchangerConfigured = ConfigGetValue<bool>(configService, "system", "General", "ForcedAirExchangerConfigured", true);
            FAQDocument = ConfigGetValue<string>(configService, "system", "Documents", "FAQDocument", "document-faqs");
            TermsDocument = ConfigGetValue<string>(configService, "system", "Documents", "TermsDocument", "document-terms");
            BraritoCardDocument = ConfigGetValue<string>(configService, "system", "Documents", "BraritoCardDocument", "document-terms-brarito-card");
            PrivacyDocument = ConfigGetValue<string>(configService, "system", "Documents", "PrivacyDocument", "document-privacy-policy");
            PerksDocument = ConfigGetValue<string>(configService, "system", "Documents", "PerksDocument", "document-perks");
            MobileFaqDocument = ConfigGetValue<string>(configService, "system", "Documents", "MobileFAQDocument", "document-mobile-faqs");
            // These four default to an empty name, unlike the documents above, so they carry a
            // document name only when configured.
            CAPrivacyNoticeDocument = ConfigGetValue<string>(configService, "system", "Documents", "CAPrivacyNoticeDocument", string.Empty);
            DoNotSellDocument = ConfigGetValue<string>(configService, "system", "Documents", "DoNotSellDocument", string.Empty);
            SubscriptionsDocument = ConfigGetValue<string>(configService, "system", "Documents", "SubscriptionsDocument", string.Empty);
            BraritoPlusDocument = ConfigGetValue<string>(configService, "system", "Documents", "BraritoPlusDocument", string.Empty);
            UseMerchOrdersForThinning = ConfigGetValue<bool>(configService, "system", "General", "UseMerchOrdersForThinning", false);
            KioskClientServiceGetMerchandizingOrdersTimeout = ConfigGetValue<int>(configService, "system", "General", "KioskClientServiceGetMerchandizingOrdersTimeout", 60000);
            // The default range parses to start 3:00 and end 4:30; a value without exactly one '-'
            // is logged and leaves both at MinValue.
            var thinJobTimeRange = ConfigGetValue<string>(configService, "system", "General", "ThinJobTimeRange", "03:00:00-04:30:00");
            ParseTimeRange(thinJobTimeRange, out _thinJobStartTime, out _thinJobEndTime, "ThinJobTimeRange");
            MerchOrderExpirationDays = ConfigGetValue<int>(configService, "system", "General", "MerchOrderExpirationDays", 7);
            ZeroTouchReadTimeout = ConfigGetValue<int>(configService, "system", "ZeroTouch", "ZeroTouchReadTimeout", 600000);
            ZeroTouchPickupEnabled = ConfigGetValue<bool>(configService, "system", "ZeroTouch", "ZeroTouchPickupEnabled", true);
            ZeroTouchVasEnabled = ConfigGetValue<bool>(configService, "system", "ZeroTouch", "ZeroTouchVasEnabled", false);
            // True only when both the setting and the session's DeviceService.ContactlessEnabled
            // are true.
            ZeroTouchContactlessEnabled = ConfigGetValue<bool>(configService, "system", "ZeroTouch", "ZeroTouchContactlessEnabled", true) && KioskSession.DeviceService.ContactlessEnabled;
            // Depends on ZeroTouchPickupEnabled, which is assigned earlier in this method; with
            // pickup off, zero touch is off whatever its own setting says.
            ZeroTouchEnabled = ConfigGetValue<bool>(configService, "system", "ZeroTouch", "ZeroTouchEnabled", false) && ZeroTouchPickupEnabled;
            ZeroTouchGoogleTwoTap = ConfigGetValue<bool>(configService, "system", "ZeroTouch", "ZeroTouchGoogleTwoTap", true);
            AuthorizeTimeout = ConfigGetValue<int>(configService, "system", "General", "AuthorizeTimeout", 60000);
            // From here on, settings come from the kioskengine file instead of the system file.
            KioskClientServiceInventorySnapshotTimeout = ConfigGetValue<int>(configService, "kioskengine", "Jarvis", "KioskClientServiceInventorySnapshotTimeout", 60000);
            UseLegacyBrokerService = ConfigGetValue<bool>(configService, "kioskengine", "Jarvis", "UseLegacyBrokerService", true);
            UseAWSBrokerService = ConfigGetValue<bool>(configService, "kioskengine", "Jarvis", "UseAWSBrokerService", true);
            KioskClientServiceDiscActionTimeout = ConfigGetValue<int>(configService, "kioskengine", "Jarvis", "KioskClientServiceDiscActionTimeout", 5000);
            KioskClientServiceDiscFraudTimeout = ConfigGetValue<int>(configService, "kioskengine", "Jarvis", "KioskClientServiceDiscFraudTimeout", 5000);
            KioskClientServiceEstimateAccrualTimeout = ConfigGetValue<int>(configService, "kioskengine", "Jarvis", "KioskClientServiceEstimateAccrualTimeout", 5000);
            KioskClientServiceEstimateRedemptionTimeout = ConfigGetValue<int>(configService, "kioskengine", "Jarvis", "KioskClientServiceEstimateRedemptionTimeout", 5000);
            UseKCSPricing = ConfigGetValue<bool>(configService, "kioskengine", "Jarvis", "UseKCSPricing", true);
            KioskClientServicePromoCodeValidationTimeout = ConfigGetValue<int>(configService, "kioskengine", "Jarvis", "KioskClientServicePromoCodeValidationTimeout", 5000);
            KioskClientServiceUpdateAccountTimeout = ConfigGetValue<int>(configService, "kioskengine", "Jarvis", "KioskClientServiceUpdateAccountTimeout", 3000);
            LoginLockoutMinutes = ConfigGetValue<int>(configService, "kioskengine", "FMACP", "LoginLockoutMinutes", 5);
        }

        /// <summary>
        /// Gets the machine setting.
        /// </summary>
        /// <param name="machineSettingStore">The machine setting.</param>
        /// <param name="key">The key to get.</param>
        private bool GetMachineSetting(IMachineSettingsStore machineSettingStore, string key)
        {
            bool hasValue = false;
            if (machineSettingStore != null)
            {
                bool.TryParse(machineSettingStore.GetValue<string>("Store", key, "false"), out hasValue);
            }

            return hasValue;
        }

        /// <summary>
        /// Returns the Games setting from the system file; a failed lookup overwrites the out value
        /// with false, and a null service leaves enabled at its initial false.
        /// </summary>
        private bool GetGameConfig(IConfigurationService configService, string settingName)
        {
            bool enabled = false;
            if (configService != null && !configService.TryGetValue("system", "Games", settingName, out enabled))
            {
                enabled = false;
            }

            return enabled;
        }

        /// <summary>
        /// Returns defaultValue when the service is null or TryGetValue reports failure; resetting
        /// after a failure discards whatever TryGetValue wrote to the out parameter. Example: with
        /// no BurnInTimeout key the result is 1800000.
        /// </summary>
        private static T ConfigGetValue<T>(IConfigurationService configService, string configFile, string categoryName, string settingName, T defaultValue)
        {
            T result = defaultValue;
            if (configService == null || configService != null && !configService.TryGetValue(configFile, categoryName, settingName, out result))
            {
                result = defaultValue;
            }

            return result;
        }

        /// <summary>
        /// Maps null, empty and the exact string OFF to "A" and passes any other value through, so
        /// "B" stays "B"; the comparison is case-sensitive, so "off" is returned unchanged.
        /// </summary>
        private string GetABTestValue(string configValue)
        {
            string abTest = configValue;
            if (string.IsNullOrEmpty(configValue) || configValue == "OFF")
            {
                abTest = "A";
            }

            return abTest;
        }

        /// <summary>
        /// Expects two H:m:s times joined by one '-', so "22:00:00-06:00:00" gives 22:00 and 6:00.
        /// Null or empty input, a wrong number of parts, or a part that ParseExact rejects leaves
        /// both outputs at TimeSpan.MinValue, and the last two cases are logged with configSetting.
        /// </summary>
        private void ParseTimeRange(string timeSpan, out TimeSpan startTime, out TimeSpan endTime, String configSetting)
        {
            startTime = TimeSpan.MinValue;
            endTime = TimeSpan.MinValue;

            if (!String.IsNullOrEmpty(timeSpan))
            {
                try
                {
                    // Splitting on '-' means "1:0:0-2:0:0-3:0:0" gives three tokens and is
                    // rejected as an invalid format.
                    var tokens = timeSpan.Split('-');
                    if (tokens.Count() == 2)
                    {
                        // Parsing uses invariant format info and keeps only the time of day of the
                        // resulting DateTime, so a string such as "19:0:0" becomes 19:00.
                        startTime = DateTime.ParseExact(tokens[0], "H:m:s", DateTimeFormatInfo.InvariantInfo).TimeOfDay;
                        endTime = DateTime.ParseExact(tokens[1], "H:m:s", DateTimeFormatInfo.InvariantInfo).TimeOfDay;
                    }
                    else
                        LogHelper.Instance.Log("Invalid time span format used for " + configSetting + ". Value read was " + timeSpan);
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Log("Unable to parse time span for " + configSetting + ". Value read was " + timeSpan, ex);
                    // Both are reset because the first token may have parsed before the second one
                    // threw.
                    startTime = TimeSpan.MinValue;
                    endTime = TimeSpan.MinValue;
                }
            }
        }

        /// <summary>
        /// Compares the local time of day against the window, with start inclusive and end
        /// exclusive. Example: 09:00-17:00 contains 12:00 but not 17:00.
        /// </summary>
        private static bool IsCurrentTimeInRange(TimeSpan startTime, TimeSpan endTime)
        {
            TimeSpan now = DateTime.Now.TimeOfDay;
            // When start is not before end the window wraps midnight, so 22:00-06:00 contains
            // 23:30 and 05:00 but not 12:00. Equal bounds, including the MinValue pair left by a
            // missing or failed parse, make now >= start true, so the whole day counts as in
            // range.
            if (startTime < endTime)
                return now >= startTime && now < endTime;
            else
            {
                // Handles spanning midnight
                return now >= startTime || now < endTime;
            }
        }

        // The fraud services (002) and their routing switches.
        public string FraudServicesUrl { get; set; }
        /// <summary>
        /// Assigned in SessionReload from the Fraud category; the public setters also let other
        /// code overwrite them until the next reload.
        /// </summary>
        public string FraudServicesKey { get; set; }
        public string AwsFraudServicesUrl { get; set; }
        public string AwsFraudServicesKey { get; set; }
        public bool AwsUploadDiscImageEnabled { get; set; }
        /// <summary>
        /// From here down, neither Initialize nor SessionReload assigns these properties, so they
        /// keep their type defaults, 0 or false, unless other code sets them through the public
        /// setters.
        /// </summary>
        public int UploadDiscImageMessagePriority { get; set; }
        public bool SendAuditEventsToKioskDataService { get; set; }
        public bool SendAuditEventsToKioskServices { get; set; }
        public bool SendKioskAlertsToKioskDataService { get; set; }
        public bool SendKioskAlertsToKioskServices { get; set; }
        public bool SendKioskEventsToKioskDataService { get; set; }
        public bool SendKioskEventsToKioskServices { get; set; }
        public bool SendKioskFunctionChecksToKioskDataService { get; set; }
        public bool SendKioskFunctionChecksToKioskServices { get; set; }
        public bool SendKioskPropertiesToKioskDataService { get; set; }
        public bool SendKioskStatisticsToKioskDataService { get; set; }
        public bool SendKioskVersionsToKioskDataService { get; set; }
        public bool SendAuthenticationApisToKioskClientService { get; set; }
        public bool SendDiscActionToKioskClientService { get; set; }
        public bool SendDiscFraudToKioskClientService { get; set; }
        public bool SendInstallerApisToKioskClientService { get; set; }
        public bool SendInventorySnapshotToKioskClientService { get; set; }
        public bool SendMarketingApisToKioskClientService { get; set; }
        public bool SendPromoCodeValidationToKioskClientService { get; set; }
        public bool SendReturnToKioskClientService { get; set; }
        public bool SendUpdateAccountToKioskClientService { get; set; }
    }
}
