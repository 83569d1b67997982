/*
 * Exposes an AppSettings instance through IApplicationSettings, taken either from an options
 * monitor or passed in directly.
 */
using Microsoft.Extensions.Options;

namespace KioskClientService.API
{
    public class ApplicationSettings : IApplicationSettings
    {
        #region Properties

        public AppSettings AppSettings { get; set; }

        #endregion

        public ApplicationSettings(IOptionsMonitor<AppSettings> settings)
        {
            // Captures the value current at construction; the monitor is not read again
            // afterwards.
            AppSettings = settings.CurrentValue;
        }

        public ApplicationSettings(AppSettings settings)
        {
            AppSettings = settings;
        }
    }
}
