/*
 * Declares a product group service that starts a session and returns the product group sort order.
 */
using Brarito.Rental.Model.KioskClientService.Transactions;
using Brarito.Rental.Services.Configuration;

namespace Brarito.Rental.Services.KioskProduct {
    public interface IProductGroupService
    {
        void StartSession();
        Brarito.Rental.Model.KioskClientService.Products.ProductGroupSortOrder GetSortOrder();
    }

}
