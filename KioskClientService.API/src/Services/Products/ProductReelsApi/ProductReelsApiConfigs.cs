/*
 * Holds the Url and an optional Timeout for the product reels API; Timeout stays null when no
 * value is set.
 */
namespace KioskClientService.API.Services.Products.ProductReelsApi
{
    public class ProductReelsApiConfigs
    {
        public string Url { get; set; }
        public int? Timeout { get; set; }
    }
}
