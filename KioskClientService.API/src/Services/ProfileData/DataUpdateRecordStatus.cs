/*
 * Result of updating one data record: unchanged, changed, deleted or error.
 */
namespace KioskClientService.API.Services.ProfileData
{
    public enum DataUpdateRecordStatus
    {
        NoChange,
        Changed,
        Deleted,
        Error,
    }
}
