/*
 * Response for a successful session, with status 200 and Success set, scrubbed to indented JSON.
 */
using KioskClientService.API.App;
using System.Net;

namespace KioskClientService.API.Services.Ads
{
    /// <summary>
    /// SessionResponse
    /// </summary>
    public class SessionResponse : BaseResponse, IMessageScrub
    {
        /// <summary>
        /// SessionResponse
        /// </summary>
        public SessionResponse()
            : base((int)HttpStatusCode.OK)
        {
            // Set explicitly here next to the 200 status passed to the base.
            Success = true;
        }
        /// <summary>
        /// Scrub
        /// </summary>
        /// <returns></returns>
        public override object Scrub()
        {
            return this.ToJsonIndented();
        }
    }
}
