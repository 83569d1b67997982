/*
 * Wraps several single-ad responses in one OK reply that scrubs to indented JSON.
 */
using KioskClientService.API.App;
using System.Collections.Generic;
using System.Net;

namespace KioskClientService.API.Ads 
{
    public class GetAdsResponse : ApiBaseResponse, IMessageScrub
    {
        public GetAdsResponse() : base(HttpStatusCode.OK)
        {
            // The list starts empty rather than null, so callers can add responses straight away.
            GetAdResponses = new List<GetAdResponse>();
        }

        public List<GetAdResponse> GetAdResponses { get; set; }

        public override object Scrub()
        {
            return this.ToJsonIndented();
        }
    }
}
