using KioskClientService.API.App;

namespace KioskClientService.API
{
    /// <summary>
    /// Override appsettings.json with settings.json values.
    /// </summary>
    public interface IApplicationSettings
    {
        /// <summary>
        /// Replaced as a whole when settings.json overrides appsettings.json.
        /// </summary>
        AppSettings AppSettings { get; set; }
    }
}
