/*
 * Exposes the kiosk health-monitoring settings as typed, read-only properties. Each getter asks
 * the injected configuration service for one setting under the same key ("kioskhealth") and
 * category ("KioskHealth"). It falls back to a fixed default when the service has no value.
 * Nothing is cached, so every property read goes back to the service and a changed setting shows
 * up on the next read. Flags default to true unless a getter passes its own default; numbers and
 * time-of-day values carry explicit defaults.
 */
using System;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.KioskHealth;

namespace Brarito.Rental.Services.KioskHealth
{
    public class KioskHealthConfiguration : IKioskHealthConfiguration
    {
        /// <summary>
        /// The only state; every property reads through it, so it must be set before any getter
        /// runs.
        /// </summary>
        private IConfigurationService _configService;

        public KioskHealthConfiguration(IConfigurationService configService)
        {
            _configService = configService;
        }

        /// <summary>
        /// Like every flag here that passes no default, this reads as true when the setting is
        /// absent, because GetBoolean defaults to true.
        /// </summary>
        public bool KioskHealthActive { get { return GetBoolean("kioskhealth", "KioskHealth", "KioskHealthActive"); } }
        public int KioskEventsUnloadInterval { get { return GetInt("kioskhealth", "KioskHealth", "KioskEventsUnloadInterval", 240); } }
        public bool TouchScreenActive { get { return GetBoolean("kioskhealth", "KioskHealth", "TouchScreenActive"); } }
        public bool TouchScreenReporting { get { return GetBoolean("kioskhealth", "KioskHealth", "TouchScreenReporting"); } }
        public bool TouchScreenHealing { get { return GetBoolean("kioskhealth", "KioskHealth", "TouchScreenHealing"); } }
        /// <summary>
        /// Together with TouchScreenEndCheck this forms a time-of-day window that defaults to 16:00
        /// through 22:00 when either setting is missing or unparsable.
        /// </summary>
        public TimeSpan TouchScreenStartCheck { get { return GetTimeSpan("kioskhealth", "KioskHealth", "TouchScreenStartCheck", new TimeSpan(16, 00, 00)); } }
        public TimeSpan TouchScreenEndCheck { get { return GetTimeSpan("kioskhealth", "KioskHealth", "TouchScreenEndCheck", new TimeSpan(22, 00, 00)); } }
        public int TouchScreenInActivity { get { return GetInt("kioskhealth", "KioskHealth", "TouchScreenInActivity", 60); } }
        public int TouchScreenResetsToAlert { get { return GetInt("kioskhealth", "KioskHealth", "TouchScreenResetsToAlert", 3); } }

        public bool ArcusActive { get { return GetBoolean("kioskhealth", "KioskHealth", "ArcusActive"); } }
        public bool ArcusReporting { get { return GetBoolean("kioskhealth", "KioskHealth", "ArcusReporting"); } }

        public bool RouterActive { get { return GetBoolean("kioskhealth", "KioskHealth", "RouterActive"); } }
        public bool RouterHealing { get { return GetBoolean("kioskhealth", "KioskHealth", "RouterHealing"); } }
        public bool RouterReporting { get { return GetBoolean("kioskhealth", "KioskHealth", "RouterReporting"); } }
        public int RouterResetRetryMinutes { get { return GetInt("kioskhealth", "KioskHealth", "RouterResetRetryMinutes", 30); } }
        public int RouterResetAfterXMessageFailures { get { return GetInt("kioskhealth", "KioskHealth", "RouterResetAfterXMessageFailures", 2); } }
        public int RouterResetMaxAttempts { get { return GetInt("kioskhealth", "KioskHealth", "RouterResetMaxAttempts", 2); } }

        public bool HardwareCorrectionStatsActive { get { return GetBoolean("kioskhealth", "KioskHealth", "HardwareCorrectionStatsActive"); } }
        public bool HardwareCorrectionStatsReporting { get { return GetBoolean("kioskhealth", "KioskHealth", "HardwareCorrectionStatsReporting"); } }

        public bool ViewActive { get { return GetBoolean("kioskhealth", "KioskHealth", "ViewActive"); } }
        public bool ViewReporting { get { return GetBoolean("kioskhealth", "KioskHealth", "ViewReporting"); } }
        /// <summary>
        /// Returned as a raw int (default 0); its meaning is decided by whoever consumes it.
        /// </summary>
        public int ViewHealingType { get { return GetInt("kioskhealth", "KioskHealth", "ViewHealingType", 0); } }
        public int ViewInActivity { get { return GetInt("kioskhealth", "KioskHealth", "ViewInActivity", 600); } }
        public int ViewInActivityABEMode { get { return GetInt("kioskhealth", "KioskHealth", "ViewInActivityABEMode", 900); } }

        public bool CCReaderActive { get { return GetBoolean("kioskhealth", "KioskHealth", "CCReaderActive"); } }
        public bool CCReaderSendNoDataEvents { get { return GetBoolean("kioskhealth", "KioskHealth", "CCReaderSendNoDataEvents"); } }
        public int CCReaderNoDataAttemptsToAlert { get { return GetInt("kioskhealth", "KioskHealth", "CCReaderNoDataAttemptsToAlert", 3); } }
        public bool CCReaderSendBadDataEvents { get { return GetBoolean("kioskhealth", "KioskHealth", "CCReaderSendBadDataEvents"); } }
        public int CCReaderBadDataAttemptsToAlert { get { return GetInt("kioskhealth", "KioskHealth", "CCReaderBadDataAttemptsToAlert", 3); } }

        public bool EMVReaderActive { get { return GetBoolean("kioskhealth", "KioskHealth", "EMVReaderActive"); } }
        public bool EMVReaderTrackMultipleFallbacks { get { return GetBoolean("kioskhealth", "KioskHealth", "EMVReaderTrackMultipleFallbacks"); } }
        public int EMVReaderMultipleFallbacksThreshold { get { return GetInt("kioskhealth", "KioskHealth", "EMVReaderMultipleFallbacksThreshold", 3); } }

        /// <summary>
        /// The one flag that overrides GetBoolean's true default, so this alert stays off unless
        /// configured.
        /// </summary>
        public bool EMVReaderDisconnectAlertActive { get { return GetBoolean("kioskhealth", "KioskHealth", "EMVReaderDisconnectAlertActive", false); } }
        public int EMVReaderDisconnectAlertVelocity { get { return GetInt("kioskhealth", "KioskHealth", "EMVReaderDisconnectAlertVelocity", 20); } }
        public int EMVReaderDisconnectSampleSizeHours { get { return GetInt("kioskhealth", "KioskHealth", "EMVReaderDisconnectSampleSizeHours", 48); } }

        /// <summary>
        /// Returns the stored bool when the service finds one, otherwise defaultValue, which is
        /// true unless the caller says otherwise.
        /// </summary>
        private bool GetBoolean(string key, string category, string setting, bool defaultValue = true)
        {
            bool value;
            if (_configService.TryGetValue(key, category, setting, out value)) { return value; }
            return defaultValue;
        }

        /// <summary>
        /// Returns the stored int when the service finds one, otherwise the caller's default; no
        /// range check is applied, so zero or negative stored values pass through.
        /// </summary>
        private int GetInt(string key, string category, string setting, int defaultValue)
        {
            int value;
            if (_configService.TryGetValue(key, category, setting, out value)) { return value; }
            return defaultValue;
        }

        /// <summary>
        /// Time values are read as text and parsed here, so a present but malformed or null value
        /// still falls back to the default instead of failing.
        /// </summary>
        private TimeSpan GetTimeSpan(string key, string category, string setting, TimeSpan defaultValue)
        {
            string timeValue;

            if (_configService.TryGetValue(key, category, setting, out timeValue))
            {
                TimeSpan value;
                // TimeSpan.TryParse accepts forms such as "16:00" (16 hours) or "1.02:00:00" (1
                // day 2 hours); anything it rejects drops to the default.
                if (timeValue != null && TimeSpan.TryParse(timeValue, out value)) { return value; }
            }

            return defaultValue;
        }
        /// <summary>
        /// The default 900000 is returned unchanged when the setting is missing; no unit conversion
        /// happens here.
        /// </summary>
        public int PingInterval { get { return GetInt("kioskhealth", "KioskHealth", "PingInterval", 900000); } }
        public bool PingServiceEnabled { get { return GetBoolean("kioskhealth", "KioskHealth", "PingServiceEnabled"); } }
    }
}
