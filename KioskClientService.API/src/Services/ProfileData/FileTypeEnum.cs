/*
 * Kinds of files the service handles, from several log sources to sync, configuration and profile
 * data files. Default is 0, so an unset field reads as Default.
 */
namespace KioskClientService.API.Services.ProfileData
{
    /// <summary>
    /// ConfiguredFileTypes
    /// </summary>
    public enum FileTypeEnum
    {
        Default,
        DeviceServiceLogs,
        KioskEngineLogs,
        HALLogs,
        KioskClientServiceLogs,
        UpdateClientServiceLogs,
        UpdateManagerLogs,
        KioskEngineAnalyticsSessions,
        KioskEngineDataDirectory,
        VMZ,
        Vend,
        Unknowns,
        Sync,
        Return,
        ErrorLogs,
        Configuration,
        Segment,
        ProfileData,
    }
}
