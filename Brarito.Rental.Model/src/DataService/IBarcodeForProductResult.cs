/*
 * One result of GetBarcodesForProducts: a product, its barcode, whether one was assigned, an
 * optional line item status and the cart action.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.ShoppingCart;

namespace Brarito.Rental.Model.DataService
{
    public interface IBarcodeForProductResult
    {
        long ProductId { get; set; }

        string Barcode { get; set; }

        bool BarcodeAssigned { get; set; }

        LineItemStatus? Status { get; set; }

        RentalShoppingCartItemAction Action { get; set; }
    }
}
