/*
 * Kind of discount on a reserved title; None is the zero value.
 */
namespace Brarito.Rental.Model.Reservation
{
    public enum ReservationDiscountType
    {
        None,
        Addition,
        Points
    }
}
