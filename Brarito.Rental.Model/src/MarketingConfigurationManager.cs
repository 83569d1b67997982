/*
 * Reads marketing display switches and counts from the configuration service under its "marketing"
 * section. Each property does a fresh lookup on every get and returns false or 0 when the lookup
 * fails. ShowCollections acts as a master switch: the banner, pop-up, timer and paddle-click
 * properties check it first and return false or 0 without reading their own keys when it is off.
 */
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.Rental.Model
{
    public class MarketingConfigurationManager : IMarketingConfigurationManager
    {
        /// <summary>
        /// Source for every property; it is queried again on each get, and nothing is cached in
        /// this class.
        /// </summary>
        private IConfigurationService _configService;

        public MarketingConfigurationManager(IConfigurationService configService)
        {
            _configService = configService;
        }

        public bool ShowGameBanner
        {
            get
            {
                bool showGameBanner;
                // Key path is section, group, then setting name; the out value is used only when
                // TryGetValue reports success.
                if (_configService.TryGetValue("marketing", "Banner", "ShowGameBanner", out showGameBanner))
                    return showGameBanner;
                return false;
            }
        }

        public bool ShowBlurayBrowse
        {
            get
            {
                bool showBluRayBrowse;
                if (_configService.TryGetValue("marketing", "Banner", "ShowBlurayBrowse", out showBluRayBrowse))
                    return showBluRayBrowse;
                return false;
            }
        }

        public bool ShowCollections
        {
            get
            {
                bool showCollections;
                if (_configService.TryGetValue("marketing", "Collections", "ShowCollections", out showCollections))
                    return showCollections;
                return false;
            }
        }

        public bool ShowCollectionsBanner
        {
            get
            {
                // The master switch is checked first, so a true ShowCollectionsBanner setting
                // still yields false while ShowCollections is off.
                if (!ShowCollections)
                    return false;
                bool showCollectionsBanner;
                if (_configService.TryGetValue("marketing", "Collections", "ShowCollectionsBanner", out showCollectionsBanner))
                    return showCollectionsBanner;
                return false;
            }
        }

        public bool ShowCollectionsPopUp
        {
            get
            {
                if (!ShowCollections)
                    return false;
                bool showCollectionsPopUp;
                if (_configService.TryGetValue("marketing", "Collections", "ShowCollectionsPopUp", out showCollectionsPopUp))
                    return showCollectionsPopUp;
                return false;
            }
        }

        public int CollectionsPopUpTimer
        {
            get
            {
                // Zero is both the result for collections switched off and for a missing setting,
                // so callers cannot tell those cases apart.
                if (!ShowCollections)
                    return 0;
                int collectionsPopUpTimer;
                if (_configService.TryGetValue("marketing", "Collections", "CollectionsPopUpTimer", out collectionsPopUpTimer))
                    return collectionsPopUpTimer;
                return 0;
            }
        }

        /// <summary>
        /// Gated like the timer: with ShowCollections true and this key set to 3 the result is 3,
        /// while with ShowCollections false it is 0 whatever the key holds.
        /// </summary>
        public int CollectionsPopUpPaddleClicks
        {
            get
            {
                if (!ShowCollections)
                    return 0;
                int collectionsPopUpPaddleClicks;
                if (_configService.TryGetValue("marketing", "Collections", "CollectionsPopUpPaddleClicks", out collectionsPopUpPaddleClicks))
                    return collectionsPopUpPaddleClicks;
                return 0;
            }
        }

        /// <summary>
        /// Read from the MarketingGeneral group and not gated by ShowCollections.
        /// </summary>
        public bool EnableMarketingAds
        {
            get
            {
                bool enableMarketingAds;
                if (_configService.TryGetValue("marketing", "MarketingGeneral", "EnableMarketingAds", out enableMarketingAds))
                    return enableMarketingAds;
                return false;
            }
        }
    }
}
