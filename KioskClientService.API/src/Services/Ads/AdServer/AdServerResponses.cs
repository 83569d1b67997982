using KioskClientService.API.Ads;
using KioskClientService.API.App;
using System.Collections.Generic;

namespace KioskClientService.API.Services.Ads.AdServer
{
    /// <summary>
    /// AdResponse
    /// </summary>
    public class AdResponse : ApiBaseResponse
    {
        /// <summary>
        /// Data
        /// </summary>
        public Ad Data { get; set; }
        /// <summary>
        /// Scrub
        /// </summary>
        /// <returns></returns>
        public override object Scrub()
        {
            // Only the single-ad response overrides Scrub here; AdsResponse keeps whatever the
            // base class produces.
            return this.ToJson();
        }
    }
    /// <summary>
    /// AdsResponse
    /// </summary>
    public class AdsResponse : ApiBaseResponse
    {
        /// <summary>
        /// Data
        /// </summary>
        public List<Ad> Data { get; set; } = new List<Ad>();
    }
    /// <summary>
    /// Ad
    /// </summary>
    public class Ad
    {
        /// <summary>
        /// Id
        /// </summary>
        public string Id { get; set; } = System.Guid.NewGuid().ToString();
        /// <summary>
        /// AssetId
        /// </summary>
        public string AssetId { get; set; }
        /// <summary>
        /// Provider
        /// </summary>
        public AdProviderName Provider { get; set; }
        /// <summary>
        /// Expirable
        /// </summary>
        public bool Expirable { get; set; }
        /// <summary>
        /// AssetUrl
        /// </summary>
        public string AssetUrl { get; set; }
        /// <summary>
        /// Location
        /// </summary>
        public AdLocation Location { get; set; }
        /// <summary>
        /// MimeType
        /// </summary>
        public string MimeType { get; set; }
    }
}
