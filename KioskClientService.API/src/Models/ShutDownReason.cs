/*
 * Reason passed with a shutdown request; None, value 0, is the default.
 */
namespace KioskClientService.API.Models
{
    public enum ShutDownReason
    {
        None,
        SoftwareUpdate
    }
}
