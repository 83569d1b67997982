/*
 * Recommended titles for the kiosk client: a query id, an offer code and title entries, each with
 * an id, a type and tags.
 */
using System.Collections.Generic;

namespace KioskClientService.API.Services.ProxyApi
{
    public class KioskClientRecommendedTitles
    {
        public string QueryId { get; set; }
        public string OfferCode { get; set; }
        public List<KioskClientTitleInfo> TitleIds { get; set; }
    }

    public class KioskClientTitleInfo
    {
        public string Id { get; set; }
        public string Type { get; set; }
        public List<string> Tags { get; set; }
    }
}
