/*
 * Supplies store-level settings for a kiosk: its identity, market and banner come from the local
 * machine registry, culture choices and sell-through flags come from the "system" section of the
 * configuration service, and local folder paths come from the machine. Registry-backed values and
 * the data path are cached in fields after the first good read. Configuration-backed values are
 * read again on every call, so a configuration change takes effect without a new instance. Each
 * culture choice starts from a country default and is replaced only by a configured value that
 * names a known specific culture.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;

namespace Brarito.Rental.Services
{
    public class StoreManagerService : IStoreManager
    {
        private Country _country;
        private readonly IConfigurationService _configService;
        /// <summary>
        /// Zero means not yet read. A registry value of zero also leaves it at zero, so the
        /// registry is read again on the next access.
        /// </summary>
        private long _kioskId;
        /// <summary>
        /// Null or whitespace means not yet read, and the getter keeps trying the registry until a
        /// non-blank value is cached.
        /// </summary>
        private string _market;
        private string _banner;
        /// <summary>
        /// Public and settable from outside; ApplicationDataPath returns any non-blank value here
        /// as it is and skips the computed default.
        /// </summary>
        public string _applicationDataPath;
        /// <summary>
        /// Kiosk-wide sell-through switch, on by default. CanSellUsed and CanSellUsedGames return
        /// false whenever it is off.
        /// </summary>
        private bool _kioskSellThru = true;

        public StoreManagerService(Country country, IConfigurationService configService)
        {
            _country = country;
            _configService = configService;
        }

        public Country Country
        {
            get
            {
                return _country;
            }
        }

        public long KioskId
        {
            get
            {
                try
                {
                    if (_kioskId == 0)
                    {
                        const string id = "ID";
                        const string path = @"HKEY_LOCAL_MACHINE\SOFTWARE\Brarito\REDS\Kiosk Engine\Store";
                        object oId = Registry.GetValue(path, id, "");
                        // Registry.GetValue returns null when the key is missing and the
                        // empty-string default when the ID value is missing. Both cases log and
                        // return 0 without caching.
                        if (oId == null || String.IsNullOrEmpty(oId.ToString()))
                        {
                            LogHelper.Instance.Log("Kiosk ID is not set in the registry at {0}\\{1}", path, id);
                            return 0;
                        }
                        // Convert.ToInt32 accepts a DWORD or a numeric string such as "1234". A
                        // non-numeric or too-large value throws, the catch logs it, and the
                        // property returns the field, which is still zero.
                        _kioskId = Convert.ToInt32(oId);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Log("Unhandled exception occurred in StoreManagerService.GetKioskId", ex);
                }

                return _kioskId;
            }
        }

        public string Market
        {
            get
            {
                try
                {
                    if (String.IsNullOrWhiteSpace(_market))
                    {
                        const string id = "Market";
                        const string path = @"HKEY_LOCAL_MACHINE\SOFTWARE\Brarito\REDS\Kiosk Engine\Store";
                        object oId = Registry.GetValue(path, id, null);
                        if (oId == null)
                        {
                            LogHelper.Instance.Log("Market is not set in the registry at {0}\\{1}", path, id);
                            return null;
                        }

                        // The cast throws for a non-string value such as a DWORD, and the catch
                        // logs it and returns the unset field. A whitespace-only value trims to
                        // empty, so it is read again next time.
                        _market = ((string)oId).Trim();
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Log("Unhandled exception occurred in StoreManagerService.GetMarket", ex);
                }

                return _market;
            }
        }

        public string Banner
        {
            get
            {
                try

                {
                    if (String.IsNullOrWhiteSpace(_banner))
                    {
                        const string id = "Banner";
                        const string path = @"HKEY_LOCAL_MACHINE\SOFTWARE\Brarito\REDS\Kiosk Engine\Store";
                        object oId = Registry.GetValue(path, id, null);
                        if (oId == null)
                        {
                            LogHelper.Instance.Log("Banner is not set in the registry at {0}\\{1}", path, id);
                            return null;
                        }

                        // Caching and failure work as in Market: a non-string value throws into
                        // the catch, and a blank value is not kept.
                        _banner = ((string)oId).Trim();
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Log("Unhandled exception occurred in StoreManagerService.GetBanner", ex);
                }

                return _banner;
            }
        }

        /// <summary>
        /// Starts from the country default and takes the configured DefaultCulture only if
        /// IsCultureValid accepts it; an invalid value is logged and ignored. Every call reads
        /// configuration again and logs which source it used.
        /// </summary>
        public string GetDefaultCulture()
        {
            string culture = GetDefaultCultureByCountry();
            if (_configService.TryGetValue("system", "Culture", "DefaultCulture", out string defaultCultureFromConfig))
            {
                LogHelper.Instance.Log("Found default culture in configuration file: {0}", defaultCultureFromConfig);
                if (IsCultureValid(defaultCultureFromConfig))
                {
                    culture = defaultCultureFromConfig;
                }
                else
                {
                    LogHelper.Instance.Log("Culture found in configuration file is not valid: {0}", defaultCultureFromConfig);
                }
            }
            else
            {
                LogHelper.Instance.Log("Default culture was not found in configuration file, using: {0}", culture);
            }

            return culture;
        }

        public string GetAlternateCulture()
        {
            string culture = GetDefaultAlternateCultureByCountry();
            if (_configService.TryGetValue("system", "Culture", "AlternateCulture", out string alternateCultureFromConfig))
            {
                LogHelper.Instance.Log("Found alternate culture in configuration file: {0}", alternateCultureFromConfig);
                if (IsCultureValid(alternateCultureFromConfig))
                {
                    culture = alternateCultureFromConfig;
                }
                else
                {
                    LogHelper.Instance.Log("Alternate Culture found in configuration file is not valid: {0}", alternateCultureFromConfig);
                }
            }
            else
            {
                LogHelper.Instance.Log("Alternate culture was not found in configuration file, using: {0}", culture);
            }
            // GetDefaultCulture repeats its configuration lookup and logging, so the alternate is
            // checked against the default actually in effect.
            string defaultCulture = GetDefaultCulture();

            if (culture == defaultCulture)
            {
                // Picks whichever country culture differs from the default. Example for the US: if
                // both cultures are configured as es-MX, the default is not en-US, so the
                // alternate becomes en-US. With no configured default and an alternate of en-US,
                // the default equals en-US and the alternate falls back to es-MX.
                culture = defaultCulture == GetDefaultCultureByCountry() ? GetDefaultAlternateCultureByCountry() : GetDefaultCultureByCountry();
                LogHelper.Instance.Log("Alternate culture cannot equal the default.  Setting alternate culter to {0}",  culture);
            }

            return culture;
        }

        private string GetDefaultCultureByCountry()
        {
            // Every country other than US gets the Canadian cultures.
            return Country == Country.US ? "en-US" : "en-CA";
        }

        private string GetDefaultAlternateCultureByCountry()
        {
            return Country == Country.US ? "es-MX" : "fr-CA";
        }

        private bool IsCultureValid(string culture)
        {
            // Only specific cultures such as en-CA pass, and a neutral name like en is rejected.
            // Matching ignores case, so en-us is accepted and then returned in the case it was
            // written.
            return CultureInfo.GetCultures(CultureTypes.SpecificCultures).Any(c => c.Name.Equals(culture, StringComparison.CurrentCultureIgnoreCase));
        }

        public int GetSellThruDays()
        {
            // Falls back to 30 when the General section has no SellThruDays value. A configured
            // value is returned as it is, including zero or a negative number.
            int sellThruDays = 30;

            if (_configService.TryGetValue("system", "General", "SellThruDays", out int sellThruDaysFromConfig))
            {
                sellThruDays = sellThruDaysFromConfig;
            }

            return sellThruDays;
        }

        private bool GetSellThruOfUsed()
        {
            bool sellThruEnabled = true;
            if (_configService.TryGetValue("system", "General", "SellThruOfUsed", out bool sellThruOfUsedFromConfig))
            {
                sellThruEnabled = sellThruOfUsedFromConfig;
            }

            return sellThruEnabled;
        }

        private bool GetGamesSellThru()
        {
            bool sellGames = true;
            if (_configService.TryGetValue("system", "General", "GamesSellThru", out bool sellGamesFromConfig))
            {
                sellGames = sellGamesFromConfig;
            }

            return sellGames;
        }

        public bool SellThru
        {
            get { return _kioskSellThru; }
            set { _kioskSellThru = value; }
        }

        public bool CanSellUsed
        {
            get
            {
                // Used sales need both the kiosk flag and the configured SellThruOfUsed setting,
                // which counts as true when absent.
                if (!SellThru) return false;
                if (!GetSellThruOfUsed()) return false;
                return true;
            }
        }

        public bool CanSellUsedMovies => CanSellUsed;

        public bool CanSellUsedGames
        {
            get
            {
                // Games need CanSellUsed plus GamesSellThru, which also counts as true when not
                // configured.
                if (!CanSellUsed) return false;
                return GetGamesSellThru();
            }
        }

        public decimal PurchasePrice
        {
            get;
            set;
        }

        public string ApplicationDataPath
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(_applicationDataPath))
                {
                    return _applicationDataPath;
                }

                // SpecialFolderOption.Create creates the common application data folder if it is
                // missing. The KioskEngine subfolder under it is only named in the path, not
                // created.
                var disk = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData, Environment.SpecialFolderOption.Create);
                var path = Path.Combine(disk, @"Brarito\KioskEngine");
                // GetFullPath normalises the combined path before it is cached for later calls.
                _applicationDataPath = Path.GetFullPath(path);
                return _applicationDataPath;
            }
        }

        public string RunningPath
        {
            // Directory of the assembly that contains this class, taken from its load location.
            get { return Path.GetDirectoryName(typeof (StoreManagerService).Assembly.Location); }
        }
    }
}
