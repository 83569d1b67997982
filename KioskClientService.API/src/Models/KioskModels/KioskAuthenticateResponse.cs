/*
 * Authentication result that starts as a status-200 response. Scrub returns compact, not indented,
 * JSON of it.
 */
using KioskClientService.API.App;

namespace KioskClientService.API.Models.KioskModels
{
    public class KioskAuthenticateResponse : BaseResponse
    {
        public KioskAuthenticateResponse() : base(200)
        {
        }

        /// <inheritdoc />
        public override object Scrub()
        {
            return this.ToJson();
        }
    }
}
