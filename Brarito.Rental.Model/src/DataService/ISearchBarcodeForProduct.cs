using Brarito.Rental.Model.ShoppingCart;

namespace Brarito.Rental.Model.DataService
{
    /// <summary>
    /// A product to find a disc for; Barcode, when set, names the disc wanted.
    /// </summary>
    public interface ISearchBarcodeForProduct
    {
        long ProductId { get; set; }

        string Barcode { get; set; }

        RentalShoppingCartItemAction Action { get; set; }
    }

    public class SearchBarcodeForProduct : ISearchBarcodeForProduct
    {
        public long ProductId { get; set; }

        public string Barcode { get; set; }

        public RentalShoppingCartItemAction Action { get; set; }
    }
}
