/*
 * Declares product catalog calls: remove one title from a cache by title id, and look up products
 * for a set of title ids.
 */
using KioskClientService.API.App;
using KioskClientService.API.Services.ProxyApi;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.ProductCatalog
{
    public interface IProductCatalogService
    {
        Task<ApiBaseResponse> RemoveTitleCache(long titleId);
        Task<ProductByTitleIdsResponse> ProductsByTitleIds(ProductByTitleIdsRequest request);
    }
}
