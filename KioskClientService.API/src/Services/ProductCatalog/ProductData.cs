/*
 * Shapes persisted for the product catalog cache, pairing each product with the local time it was
 * downloaded, which drives the seven-day expiry.
 */
using KioskClientService.API.Services.App;
using KioskClientService.API.Services.ProxyApi;
using System;
using System.Collections.Generic;

namespace KioskClientService.API.Services.ProductCatalog
{
    public class ProductWrapper
    {
        public DateTime DownloadedOn { get; set; }
        public Product Product { get; set; }
    }

    public class ProductData : IPersistentData
    {
        public List<ProductWrapper> Products { get; set; }
    }
}
