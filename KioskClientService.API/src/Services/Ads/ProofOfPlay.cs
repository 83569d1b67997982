using KioskClientService.API.App;
using Newtonsoft.Json;
using System;
using System.Net;

namespace KioskClientService.API.Services.Ads
{
    /// <summary>
    /// ProofOfPlayRequest
    /// </summary>
    public class ProofOfPlayRequest : BaseRequest, IMessageScrub
    {
        /// <summary>
        /// AdvertisementId
        /// </summary>
        public string AdvertisementId { get; set; }
        /// <summary>
        /// DisplayedTime
        /// </summary>
        public DateTime DisplayedTime { get; set; }
        /// <summary>
        /// DisplayedMilliseconds
        /// </summary>
        public int DisplayedMilliseconds { get; set; }
        /// <summary>
        /// Scrub
        /// </summary>
        /// <returns></returns>
        public object Scrub()
        {
            // Nothing is removed before logging, so AdvertisementId, DisplayedTime and
            // DisplayedMilliseconds all appear in the output along with inherited request fields.
            return this.ToJsonIndented();
        }
    }
    /// <summary>
    /// ProofOfPlayResponse
    /// </summary>
    public class ProofOfPlayResponse : ApiBaseResponse, IMessageScrub
    {
        /// <summary>
        /// ResponseTime
        /// </summary>
        public int? ResponseTime { get; set; }
        /// <summary>
        /// ProofOfPlayResponse
        /// </summary>
        public ProofOfPlayResponse()
            : base(HttpStatusCode.OK)
        { }
        /// <summary>
        /// Scrub
        /// </summary>
        /// <returns></returns>
        public override object Scrub()
        {
            // Only ResponseTime and inherited fields are rendered; a null ResponseTime serializes
            // as null rather than being omitted.
            return this.ToJsonIndented();
        }
    }
}
