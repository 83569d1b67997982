/*
 * Holds the service's configuration values as plain settable properties with no defaults or
 * validation of their own; ApplicationSettings receives an instance either directly or from an
 * options monitor.
 */
namespace KioskClientService.API
{
    public class AppSettings
    {
        #region Properties

        public string DataFilePath { get; set; }

        public string ServiceUrl { get; set; }

        public string UpdateManagerAddress { get; set; }

        public int UpdateManagerPort { get; set; }

        public int HttpQueuePollingInterval { get; set; }

        public int HttpQueueMaxPollingInterval { get; set; }

        public int HttpQueueDepthPollingIntervalMinutes { get; set; }

        public int HttpQueueDepthToAlert { get; set; }

        public int HttpQueueAlertRetryThreshold { get; set; }

        public string PlanogramFolder { get; set; }

        public string DefaultProxyServiceUrl { get; set; }

        public string UpdateClientServiceUrl { get; set; }

        /// <summary>
        /// Nested group of settings defined in ProfileDataSettings; it stays null unless
        /// configuration supplies it.
        /// </summary>
        public ProfileDataSettings ProfileDataSettings { get; set; }

        #endregion /Properties
    }
}
