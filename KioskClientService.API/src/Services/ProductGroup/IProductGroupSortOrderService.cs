/*
 * Declares reading, refreshing, conditionally refreshing and deleting the stored product group
 * sort order.
 */
using System.Threading.Tasks;

namespace KioskClientService.API.Services.ProductGroup
{
    public interface IProductGroupSortOrderService
    {
        Task<ProductGroupSortOrder> GetSortOrder();

        Task RefreshSortOrder();

        Task RefreshIfNeeded();

        void DeleteSortOrder();
    }
}
