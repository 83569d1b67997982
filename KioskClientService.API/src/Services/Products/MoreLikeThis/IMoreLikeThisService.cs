/*
 * Declares reading more-like-this results for one product group, and refreshing them
 * asynchronously for a set of scrubbed product group ids.
 */
using KioskClientService.API.Services.ProductGroup;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.Products.MoreLikeThis
{
    public interface IMoreLikeThisService
    {
        GetMoreLikeThisResponse GetMLT(long productGroupId);

        Task RefreshMoreLikeThisAsync(ScrubbedProductGroupIds productGroupIds);
    }
}
