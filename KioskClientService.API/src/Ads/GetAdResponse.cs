/*
 * Builds the API reply for one ad from one of three sources and scrubs it to indented JSON. Each
 * CopyFrom overload fills only some fields and returns this, so calls can be chained.
 */
using KioskClientService.API.App;
using System.Net;

namespace KioskClientService.API.Ads 
{
    public class GetAdResponse : ApiBaseResponse , IMessageScrub
    {
        public GetAdResponse() : base(HttpStatusCode.OK) { }

        public string AdvertisementId { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public string MimeType { get; set; }
        public string AssetPath { get; set; }
        public AdLocation AdLocation { get; set; }

        public override object Scrub()
        {
            return this.ToJsonIndented();
        }

        /// <summary>
        /// Sets the id, size and MIME type. AdLocation and AssetPath are left unchanged.
        /// </summary>
        public GetAdResponse CopyFrom(KioskClientService.API.Services.Ads.Advertisement ad)
        {
            this.AdvertisementId = ad.Id;
            this.Width = ad.Width;
            this.Height = ad.Height;
            this.MimeType = ad.MimeType;
            return this;
        }

        /// <summary>
        /// Sets location and path first, then delegates to the Advertisement overload. A null
        /// Advertisement throws.
        /// </summary>
        public GetAdResponse CopyFrom(KioskClientService.API.Ads.CachedAdvertisement ca)
        {
            this.AdLocation = ca.AdLocation;
            this.AssetPath = ca.AssetPath;
            this.CopyFrom(ca.Advertisement);
            return this;
        }

        /// <summary>
        /// Takes the id and location from ca.Ad. Width, Height and MimeType keep their defaults,
        /// which are 0, 0 and null.
        /// </summary>
        public GetAdResponse CopyFrom(KioskClientService.API.Services.Ads.AdServer.AdServerCachedAdvertisement ca)
        {
            this.AdvertisementId = ca.Ad.Id;
            this.AdLocation = ca.Ad.Location;
            this.AssetPath = ca.AssetPath;
            return this;
        }

    }
}
