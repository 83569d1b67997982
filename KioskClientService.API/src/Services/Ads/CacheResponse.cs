using KioskClientService.API.App;
using Newtonsoft.Json;
using System.Net;

namespace KioskClientService.API.Services.Ads
{
    /// <summary>
    /// CacheResponse
    /// </summary>
    public class CacheResponse : ApiBaseResponse, IMessageScrub
    {
        /// <summary>
        /// ResponseTime
        /// </summary>
        public int? ResponseTime { get; set; }
        /// <summary>
        /// CacheResponse
        /// </summary>
        public CacheResponse()
            : base(HttpStatusCode.OK)
        {
        }
        /// <summary>
        /// AssetCacheCount
        /// </summary>
        public int AssetCacheCount { get; set; }
        /// <summary>
        /// Scrub
        /// </summary>
        /// <returns></returns>
        public override object Scrub()
        {
            // Serialized without indentation, unlike the sibling responses, so the log entry stays
            // on one line; every public property including AssetCacheCount and ResponseTime
            // appears.
            return JsonConvert.SerializeObject(this);
        }
    }
}
