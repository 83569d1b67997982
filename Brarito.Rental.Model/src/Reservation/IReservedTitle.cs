/*
 * One title held in a reservation: its id, cart action and barcode, its price, discount and
 * discounted price, the kind of discount, and its loyalty points.
 */
using Brarito.Rental.Model.ShoppingCart;

namespace Brarito.Rental.Model.Reservation
{
    public interface IReservedTitle
    {
        long TitleId { get; set; }

        RentalShoppingCartItemAction Action { get; set; }

        string Barcode { get; set; }

        decimal Price { get; set; }

        decimal Discount { get; set; }

        decimal DiscountedPrice { get; set; }

        ReservationDiscountType DiscountType { get; set; }

        int LoyaltyPoints { get; set; }
    }
}
