namespace KioskClientService.API.Services.Configuration
{
    /// <summary>
    /// Configuration settings from configuration/assets.json
    /// </summary>
    /// <remarks>These values overridden by common/CMSConfiguration.json</remarks>
    public interface IAssetsConfiguration
    {
        /// <summary>
        /// Time to keep and asset file after it was created or last opened
        /// </summary>
        int LifespanDays { get; }
    }
}
