using KioskClientService.API.App;
using System.Net;

namespace KioskClientService.API.Services.Ads
{
    /// <summary>
    /// ExpireResponse
    /// </summary>
    public class ExpireResponse : ApiBaseResponse, IMessageScrub
    {
        /// <summary>
        /// ResponseTime
        /// </summary>
        public int? ResponseTime { get; set; }
        /// <summary>
        /// ExpireResponse
        /// </summary>
        public ExpireResponse()
            : base(HttpStatusCode.OK)
        { }
        /// <summary>
        /// Scrub
        /// </summary>
        /// <returns></returns>
        public override object Scrub()
        {
            // Scrub returns the whole object as indented JSON; nothing is masked, so any field
            // added later is logged as is.
            return this.ToJsonIndented();
        }
    }
}
