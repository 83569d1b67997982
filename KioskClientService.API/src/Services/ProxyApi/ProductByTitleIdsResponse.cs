/*
 * Models the product lookup reply. Each Product pairs a title id with a product page and a group
 * whose product ids are keyed by string. The group, the dictionary and the list all start
 * non-null, and Scrub returns an empty string.
 */
using KioskClientService.API.App;
using System.Collections.Generic;

namespace KioskClientService.API.Services.ProxyApi
{
    public class Product
    {
        public long TitleId { get; set; }

        public string ProductPage { get; set; }

        public ProductGroup ProductGroup { get; set; } = new ProductGroup();
    }

    public class ProductGroup
    {
        public long ProductGroupId { get; set; }

		public Dictionary<string, long> ProductIds { get; set; } = new Dictionary<string, long>();
    }

    public class ProductByTitleIdsResponse : ApiBaseResponse, IMessageScrub
    {
        public List<Product> Products { get; set; } = new List<Product>();

        public override object Scrub()
        {
            return string.Empty;
        }
    }
}
