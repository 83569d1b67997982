/*
 * API response that carries a ProfileDataInstance, the holder of the product list.
 */
using KioskClientService.API.App;

namespace KioskClientService.API.Services.ProfileData
{
    public class GetProfileDataInstanceResponse : ApiBaseResponse
    {
        public ProfileDataInstance ProfileDataInstance { get; set; }
    }
}
