/*
 * Refresh result; it adds nothing to ApiBaseResponse except serializing itself through ToJson.
 */
using KioskClientService.API.App;

namespace KioskClientService.API.Services.Dual
{
    public class RefreshResponse : ApiBaseResponse
    {
        public override object Scrub()
        {
            return this.ToJson();
        }
    }
}
