/*
 * String keys for the kiosk health settings, one constant for each property of
 * IKioskHealthConfiguration, spelled the same way. Each constant's value equals its own
 * identifier. Renaming a constant without changing its value keeps the key text the same. Changing
 * a value changes the key text that every user of the constant passes along.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.Config;

namespace Brarito.Rental.Model
{
	public static class KioskHealthSettings
	{
		/// <summary>
		/// Keys for the overall health switch and the events unload interval, which pair with a
		/// bool and an int property.
		/// </summary>
		public const string KioskHealthActive = "KioskHealthActive";
		public const string KioskEventsUnloadInterval = "KioskEventsUnloadInterval";
		
		public const string TouchScreenActive = "TouchScreenActive";
		public const string TouchScreenReporting = "TouchScreenReporting";
		public const string TouchScreenHealing = "TouchScreenHealing";		
		/// <summary>
		/// These two keys pair with the TimeSpan properties of the interface; every other key pairs
		/// with a bool or an int.
		/// </summary>
		public const string TouchScreenStartCheck = "TouchScreenStartCheck";
		public const string TouchScreenEndCheck = "TouchScreenEndCheck";
		public const string TouchScreenInActivity = "TouchScreenInActivity";
		public const string TouchScreenResetsToAlert = "TouchScreenResetsToAlert";

		public const string ArcusActive = "ArcusActive";
		public const string ArcusReporting = "ArcusReporting";

		public const string RouterActive = "RouterActive";
		public const string RouterReporting = "RouterReporting";
		public const string RouterHealing = "RouterHealing";
		/// <summary>
		/// Router keys for the retry interval, the message-failure trigger and the attempt cap all
		/// pair with int properties.
		/// </summary>
		public const string RouterResetRetryMinutes = "RouterResetRetryMinutes";
		public const string RouterResetAfterXMessageFailures = "RouterResetAfterXMessageFailures";
		public const string RouterResetMaxAttempts = "RouterResetMaxAttempts";

		public const string HardwareCorrectionStatsActive = "HardwareCorrectionStatsActive";
		public const string HardwareCorrectionStatsReporting = "HardwareCorrectionStatsReporting";

		public const string ViewActive = "ViewActive";
		public const string ViewReporting = "ViewReporting";
		public const string ViewHealingType = "ViewHealingType";
		public const string ViewInActivity = "ViewInActivity";
		public const string ViewInActivityABEMode = "ViewInActivityABEMode";

		/// <summary>
		/// Card reader keys come in two pairs, one for no-data and one for bad-data: a bool flag
		/// for sending events and an int count of attempts before an alert.
		/// </summary>
		public const string CCReaderActive = "CCReaderActive";
		public const string CCReaderSendNoDataEvents = "CCReaderSendNoDataEvents";
		public const string CCReaderNoDataAttemptsToAlert = "CCReaderNoDataAttemptsToAlert";
		public const string CCReaderSendBadDataEvents = "CCReaderSendBadDataEvents";
		public const string CCReaderBadDataAttemptsToAlert = "CCReaderBadDataAttemptsToAlert";

		/// <summary>
		/// The EMV reader group mixes bool switches with int thresholds, velocity and sample-size
		/// values.
		/// </summary>
		public const string EMVReaderActive = "EMVReaderActive";
		public const string EMVReaderTrackMultipleFallbacks = "EMVReaderTrackMultipleFallbacks";
		public const string EMVReaderMultipleFallbacksThreshold = "EMVReaderMultipleFallbacksThreshold";
		public const string EMVReaderDisconnectAlertActive = "EMVReaderDisconnectAlertActive";
		public const string EMVReaderDisconnectAlertVelocity = "EMVReaderDisconnectAlertVelocity";
		public const string EMVReaderDisconnectSampleSizeHours = "EMVReaderDisconnectSampleSizeHours";

		public const string PingInterval = "PingInterval";
		public const string PingServiceEnabled = "PingServiceEnabled";
	}
}
