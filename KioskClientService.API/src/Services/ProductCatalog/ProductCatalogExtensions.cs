/*
 * Registers the product catalog service as scoped and wraps downloaded products with a download
 * time, which the catalog service uses to expire its cache entries.
 */
using KioskClientService.API.Services.ProxyApi;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;

namespace KioskClientService.API.Services.ProductCatalog
{
    public static class ProductCatalogExtensions
    {
        public static IServiceCollection AddProductCatalogService(this IServiceCollection services)
        {
            return services.AddScoped<IProductCatalogService, ProductCatalogService>();
        }

        public static List<ProductWrapper> ToProductWraper(this List<Product> list)
        {
            var result = new List<ProductWrapper>();
            // The time is taken once before the loop, so every wrapper in a batch gets the same
            // DownloadedOn and the batch expires together.
            var now = DateTime.Now;

            foreach (var item in list)
            {
                result.Add(new ProductWrapper()
                {
                    DownloadedOn = now,
                    Product = item
                });
            }
            return result;
        }
    }
}
