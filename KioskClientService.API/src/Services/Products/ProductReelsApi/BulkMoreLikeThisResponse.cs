/*
 * One item of the bulkmorelikethis JSON array. It holds a product group id and its related product
 * ids, both as strings that the client parses into longs.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace KioskClientService.API.Services.Products.ProductReelsApi
{
    public class BulkMoreLikeThisResponse
    {
        [JsonProperty("id")]
        public string ProductGroupId { get; set; }

        [JsonProperty("productIds")]
        public List<string> MoreLikeThisTitles { get; set; }
    }
}
