/*
 * Opt-in status names held as string constants. Each value equals its constant's name.
 */
namespace KioskClientService.API.Services.ProxyApi
{
    public static class OptInStatus
    {
        public const string Enrolled = "Enrolled";
        public const string NotEnrolled = "NotEnrolled";
        public const string Pending = "Pending";
        public const string None = "None";
    }
}
