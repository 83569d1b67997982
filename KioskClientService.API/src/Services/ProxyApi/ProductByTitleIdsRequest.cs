/*
 * Lists the title ids for the product lookup. The list starts empty, and Scrub returns an empty
 * string.
 */
using KioskClientService.API.App;
using System.Collections.Generic;

namespace KioskClientService.API.Services.ProxyApi
{
    public class ProductByTitleIdsRequest : IMessageScrub
    {
        public List<long> TitleIds { get; set; } = new List<long>();

        public object Scrub()
        {
            return string.Empty;
        }
    }
}
