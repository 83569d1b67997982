/*
 * API response that reports whether a profile data instance has an update pending.
 */
using KioskClientService.API.App;

namespace KioskClientService.API.Services.ProfileData
{
    public class GetProfileDataInstancePendingUpdateResponse : ApiBaseResponse
    {
        public bool HasPendingUpdate { get; set; }
    }
}
