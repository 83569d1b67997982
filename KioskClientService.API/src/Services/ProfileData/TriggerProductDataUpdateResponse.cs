/*
 * Response type that adds nothing to ApiBaseResponse, so all its data comes from that base.
 */
using KioskClientService.API.App;

namespace KioskClientService.API.Services.ProfileData
{
    public class TriggerProductDataUpdateResponse : ApiBaseResponse
    {
        public TriggerProductDataUpdateResponse()
        {
        }
    }
}
