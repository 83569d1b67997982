/*
 * Three integer settings nested in AppSettings; their units appear only in the names, as hours or
 * minutes.
 */
namespace KioskClientService.API
{
    public class ProfileDataSettings
    {
        #region Properties

        public int RefreshIntervalHours { get; set; }

        public int StartingRetryIntervalMinutes { get; set; }

        public int MaxRetryIntervalMinutes { get; set; }

        #endregion /Properties
    }
}
